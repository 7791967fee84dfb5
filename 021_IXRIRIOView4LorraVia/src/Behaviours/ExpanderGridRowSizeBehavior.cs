/*
 * Shrinks a Grid row to auto height while the Expander in it is collapsed, and puts the earlier
 * height back when it expands. OnAttached finds the parent Grid and the Expander's row index once,
 * then subscribes to both events. Collapsed saves the row's current height before overwriting it,
 * and Expanded writes that saved value back, so the two handlers rely on alternating calls. If the
 * Expander is not a direct child of a Grid, no handlers are attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXRIRIO.View4.LorraVia.Behaviours
{
    public class ExpanderGridRowSizeBehavior : Behavior<Expander>
    {
        #region Private fields
        private Grid m_parentGrid;
        private int m_position;
        /// <summary>
        /// Starts as one star, so an Expanded event that comes before any collapse gives the row a
        /// 1* height.
        /// </summary>
        private GridLength m_gridRowHeight = new GridLength(1.0d, GridUnitType.Star);
        #endregion

        #region Private methods
        private void Expander_Collapsed(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            m_gridRowHeight = m_parentGrid.RowDefinitions[m_position].Height;
            m_parentGrid.RowDefinitions[m_position].Height = new GridLength(0.0d, GridUnitType.Auto);
        }
        private void Expander_Expanded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            m_parentGrid.RowDefinitions[m_position].Height = m_gridRowHeight;
        }
        #endregion

        #region Base class overrides
        protected override void OnAttached()
        {
            base.OnAttached();

            // This is an exact type test, so a subclass of Expander attaches nothing.
            if (AssociatedObject.GetType() != typeof(Expander))
            {
                return;
            }

            m_parentGrid = AssociatedObject.Parent as Grid;
            if (m_parentGrid == null)
            {
                return;
            }

            // The row index is read only once here, so a later change to Grid.Row makes the
            // handlers resize the old row.
            m_position = (int)AssociatedObject.GetValue(Grid.RowProperty);

            AssociatedObject.Expanded += Expander_Expanded;
            AssociatedObject.Collapsed += Expander_Collapsed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removing a handler that was never added has no effect, so detaching is also harmless
            // after an early return in OnAttached.
            AssociatedObject.Expanded -= Expander_Expanded;
            AssociatedObject.Collapsed -= Expander_Collapsed;
        }
        #endregion
    }
}
