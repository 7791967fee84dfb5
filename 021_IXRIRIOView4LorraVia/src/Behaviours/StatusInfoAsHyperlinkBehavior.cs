/*
 * Fills the attached TextBlock with a status message once, when the behavior is attached. If the
 * status comes from a RenvirexExportDataRecordItem, a label naming the parameter goes before the
 * text. The label is chosen by what the item holds: with a tree node, the parameter name becomes a
 * hyperlink that runs HyperlinkCommand; otherwise the code tries the name, then the Trovis
 * parameter id, then the Oracle id, as plain text. Both dependency properties are read only in
 * OnAttached, so they must be set before attachment, and later changes are not shown.
 */
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace IXRIRIO.View4.LorraVia.Behaviours
{
    public class StatusInfoAsHyperlinkBehavior : Behavior<TextBlock>
    {
        #region Dependency property definitions
        /// <summary>
        /// Given to the hyperlink as its Command, so clicking the parameter name runs it. The
        /// command parameter stays unset.
        /// </summary>
        public static readonly DependencyProperty HyperlinkCommandProperty =
            DependencyProperty.Register(nameof(HyperlinkCommand), typeof(ICommand), typeof(StatusInfoAsHyperlinkBehavior));

        public static readonly DependencyProperty StatusInfoProperty =
            DependencyProperty.Register(nameof(StatusInfo), typeof(StatusInfo), typeof(StatusInfoAsHyperlinkBehavior));
        #endregion
        #region Dependency property accessors
        public ICommand HyperlinkCommand
        {
            get { return (ICommand)GetValue(HyperlinkCommandProperty); }
            set { SetValue(HyperlinkCommandProperty, value); }
        }

        public StatusInfo StatusInfo
        {
            get { return (StatusInfo)GetValue(StatusInfoProperty); }
            set { SetValue(StatusInfoProperty, value); }
        }
        #endregion

        #region Base class overrides
        protected override void OnAttached()
        {
            base.OnAttached();
            // StatusInfo is dereferenced here without a check, so it must already be bound or set
            // when the behavior attaches.
            if (StatusInfo.Source is RenvirexExportDataRecordItem renvirexExportDataRecordItem)
            {
                if (renvirexExportDataRecordItem.TrovisViewParameterTreeNode != null)
                {
                    // The link text is the parameter name even when that name is empty, because
                    // only the tree node decides this branch.
                    Run trovisViewParameterNameRun = new Run(renvirexExportDataRecordItem.TrovisViewParameterName);
                    Hyperlink trovisViewParameterNameHyperlink = new Hyperlink(trovisViewParameterNameRun)
                    {
                        Command = HyperlinkCommand
                    };
                    // Three inlines are appended, giving TV4-Parameter "Name" : text with only
                    // Name clickable. This form has a space before the colon, and the plain-text
                    // forms below do not.
                    AssociatedObject.Inlines.Add("TV4-Parameter \"");
                    AssociatedObject.Inlines.Add(trovisViewParameterNameHyperlink);
                    AssociatedObject.Inlines.Add("\" : " + StatusInfo.Text);
                }
                else if (!string.IsNullOrWhiteSpace(renvirexExportDataRecordItem.TrovisViewParameterName))
                {
                    // Assigning Text replaces the TextBlock's content, unlike the Inlines.Add
                    // calls in the hyperlink branch.
                    AssociatedObject.Text = $"TV4-Parameter \"{renvirexExportDataRecordItem.TrovisViewParameterName}\": {StatusInfo.Text}";
                }
                else if (!string.IsNullOrWhiteSpace(renvirexExportDataRecordItem.TrovisViewParameterId))
                {
                    AssociatedObject.Text = $"TV4-Parameter-ID \"{renvirexExportDataRecordItem.TrovisViewParameterId}\": {StatusInfo.Text}";
                }
                else
                {
                    // Last fallback, used when both the name and the Trovis id are empty or
                    // whitespace. The Oracle id is printed as it is, even when empty.
                    AssociatedObject.Text = $"Oracle-Parameter-ID \"{renvirexExportDataRecordItem.OracleParameterId}\": {StatusInfo.Text}";
                }
            }
            else
            {
                AssociatedObject.Text = StatusInfo.Text;
            }
        }
        #endregion
    }
}
