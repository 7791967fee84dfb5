/*
 * Builds a WPF element tree from a layout table and keeps it in step with the data. init must run
 * first: it stores the table, its data model and the resolvers, subscribes to applyDataEvent and
 * calls rebuild. rebuild empties the three registries, walks the entries with buildElement,
 * parseFrameworkElementEntry and createFrameworkElement, and refills the registries. update then
 * works only from those registries: the volatile list and the parallel condition and element
 * lists. Derived controls hook in through the virtual createFrameworkElement,
 * setValueForFrameworkElement and updateVisiblityConditions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.BaseLayoutEngine
{
    /// <summary>
    /// Shows a layout table as WPF elements. Each entry becomes an element (createFrameworkElement);
    /// a decorator takes the entry after it as its child, a panel the entries of its panel table or
    /// the N entries after it. Texts and property values are resolved through the value resolver;
    /// those with links ({...}) are volatile and set again, and the conditions evaluated again,
    /// whenever the link resolver raises applyDataEvent (or update is called).
    /// </summary>
    public class CBaseLayoutManagerControl : UserControl
    {
        /// <summary>
        /// Source of applyDataEvent and of the variables that conditions read.
        /// </summary>
        protected ILinkResolver m_linkResolver;
        protected IValueResolver m_valueResolver;
        /// <summary>
        /// Image values are combined with this directory; init stores "" for null so Path.Combine
        /// always receives a string.
        /// </summary>
        protected string m_strImageDirectory = "";
        /// <summary>
        /// Taken from the layout table in init; panel entries look up their panel tables by name
        /// here.
        /// </summary>
        protected CBaseLayoutEngineDataModel m_dataModel;
        protected CLayoutTable m_layoutTable;

        /// <summary>m_visibilityConditions and m_conditionElements are parallel lists.</summary>
        protected List<CConditionEvaluator> m_visibilityConditions = new List<CConditionEvaluator>();
        /// <summary>
        /// parseFrameworkElementEntry adds to this list and m_visibilityConditions together, and
        /// rebuild clears both together. That keeps the index pairing that update relies on.
        /// </summary>
        private List<FrameworkElement> m_conditionElements = new List<FrameworkElement>();
        /// <summary>
        /// Each element paired with the entry it came from, kept when the entry's value text or any
        /// property value is volatile. update reapplies them in build order.
        /// </summary>
        private List<KeyValuePair<FrameworkElement, CLayoutTableEntry>> m_volatileElements = new List<KeyValuePair<FrameworkElement, CLayoutTableEntry>>();

        /// <summary>Shows a_layoutTable; its panels are looked up in a_layoutTable's data model.</summary>
        public void init(CLayoutTable a_layoutTable, ILinkResolver a_linkResolver, IValueResolver a_valueResolver, string a_strImageDirectory)
        {
            // Detaching from the previous resolver first means a repeated init, even with the same
            // resolver, does not leave a second handler calling update.
            if (m_linkResolver != null)
                m_linkResolver.applyDataEvent -= m_linkResolver_applyDataEvent;
            m_layoutTable = a_layoutTable;
            m_dataModel = a_layoutTable.dataModel;
            m_linkResolver = a_linkResolver;
            m_valueResolver = a_valueResolver;
            m_strImageDirectory = a_strImageDirectory ?? "";
            // Subscribe before rebuild, so events raised after building reach the new tree.
            // rebuild runs a first update itself.
            m_linkResolver.applyDataEvent += m_linkResolver_applyDataEvent;
            rebuild();
        }

        /// <summary>Builds the elements anew from the table.</summary>
        public void rebuild()
        {
            // parseFrameworkElementEntry appends to these lists. Without clearing, update would
            // keep resetting and hiding elements of the previous tree.
            m_visibilityConditions.Clear();
            m_conditionElements.Clear();
            m_volatileElements.Clear();
            List<FrameworkElement> elements = buildElements(m_layoutTable.layoutEntries);
            // One top-level element becomes the content directly. Zero or several entries are
            // stacked vertically in a new StackPanel; zero gives an empty panel.
            if (elements.Count == 1)
            {
                Content = elements[0];
            }
            else
            {
                StackPanel panel = new StackPanel();
                foreach (FrameworkElement element in elements)
                    panel.Children.Add(element);
                Content = panel;
            }
            // The first update evaluates the conditions. Until then every CConditionEvaluator
            // reports true and every element is visible.
            update();
        }

        /// <summary>Sets the volatile values again and evaluates the conditions.</summary>
        public void update()
        {
            // Values are set before properties. applyProperties reapplies every property of the
            // entry, not just the volatile ones.
            foreach (KeyValuePair<FrameworkElement, CLayoutTableEntry> pair in m_volatileElements)
            {
                setValueForFrameworkElement(pair.Key, pair.Value);
                applyProperties(pair.Key, pair.Value);
            }
            // All results are computed before any visibility changes. The override point lets a
            // derived control decide results differently, e.g. through setCurrentValue.
            updateVisiblityConditions();
            // A false condition collapses its element so it takes no layout space. The loop
            // indexes m_conditionElements by the condition count, so the parallel lists must stay
            // aligned.
            for (int i = 0; i < m_visibilityConditions.Count; i++)
                m_conditionElements[i].Visibility = m_visibilityConditions[i].currentValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private void m_linkResolver_applyDataEvent(object sender, EventArgs e)
        {
            // WPF elements may be touched only on their dispatcher's thread. An event raised on
            // another thread is queued with BeginInvoke, so the raiser does not wait for the
            // update.
            if (Dispatcher.CheckAccess())
                update();
            else
                Dispatcher.BeginInvoke(new Action(update));
        }

        protected virtual void updateVisiblityConditions()
        {
            foreach (CConditionEvaluator condition in m_visibilityConditions)
                condition.updateResult();
        }

        /// <summary>The elements of a list of entries, each with the children it takes from the list.</summary>
        private List<FrameworkElement> buildElements(IList<CLayoutTableEntry> a_entries)
        {
            // buildElement advances nIndex past the entry and every entry it took as a child, so
            // each entry is visited once. Entries that produce no element still use up their slot.
            List<FrameworkElement> result = new List<FrameworkElement>();
            int nIndex = 0;
            while (nIndex < a_entries.Count)
            {
                FrameworkElement element = buildElement(a_entries, ref nIndex);
                if (element != null)
                    result.Add(element);
            }
            return result;
        }

        private FrameworkElement buildElement(IList<CLayoutTableEntry> a_entries, ref int a_nIndex)
        {
            int nAddChildrenCount;
            // Post-increment reads the current entry and leaves the index on its first possible
            // child.
            CLayoutTableEntry entry = a_entries[a_nIndex++];
            FrameworkElement element = parseFrameworkElementEntry(entry, out nAddChildrenCount);
            // Example: entries StackPanel (childCount 2), Border, Text, Image. The StackPanel
            // takes the Border, which itself takes the Text, and then the Image, leaving the index
            // at 4.
            for (int i = 0; i < nAddChildrenCount; i++)
            {
                // Running out of entries names the parent and how many children it still lacked;
                // e.g. a trailing Border reports 1.
                if (a_nIndex >= a_entries.Count)
                    throw new FormatException(entry.layoutEntryType + " (ID " + entry.id + ") misses " + (nAddChildrenCount - i) + " child entries");
                FrameworkElement child = buildElement(a_entries, ref a_nIndex);
                // A child entry that is no element still counts toward the parent's child count.
                // Decorators and panels accept children through IAddChild.
                if (child != null && element != null)
                    ((IAddChild)element).AddChild(child);
            }
            // Definitions are added after the children are attached, because their size comes from
            // the Grid row and column that applyProperties set on the children. An OverlapPanel is
            // also a Grid but gets no definitions, so its children share one cell and overlap.
            if (element is Grid && entry.layoutEntryType == CLayoutEntryType.TablePanel)
                addTableDefinitions((Grid)element);
            return element;
        }

        /// <summary>
        /// The element of one entry with its properties, condition and volatile value registered;
        /// null for an entry that is no element. a_nAddChildrenCount tells how many of the
        /// following entries become its children.
        /// </summary>
        protected FrameworkElement parseFrameworkElementEntry(CLayoutTableEntry a_entry, out int a_nAddChildrenCount)
        {
            bool bVolatile;
            // The virtual factory decides the element, whether its value text is volatile, and how
            // many following entries it takes.
            FrameworkElement element = createFrameworkElement(a_entry, out bVolatile, out a_nAddChildrenCount);
            if (element == null)
                return null;

            // Once any non-empty property value is volatile, the |= keeps the entry volatile, even
            // if its own value is fixed.
            foreach (CProperty property in a_entry.properties)
                bVolatile |= !string.IsNullOrEmpty(property.Value) && m_valueResolver.isVolatile(property.Value);
            // Properties are applied once here; volatile entries get them applied again on every
            // update.
            applyProperties(element, a_entry);
            if (bVolatile)
                m_volatileElements.Add(new KeyValuePair<FrameworkElement, CLayoutTableEntry>(element, a_entry));

            // Entries whose type has ConditionType None, or whose condition is blank, register
            // nothing and stay visible.
            if (a_entry.layoutEntryType.conditionType != ConditionType.None && !string.IsNullOrWhiteSpace(a_entry.condition))
            {
                m_visibilityConditions.Add(new CConditionEvaluator(a_entry.condition, m_linkResolver));
                m_conditionElements.Add(element);
            }
            return element;
        }

        protected virtual FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            a_bVolatile = false;
            a_nAddChildrenCount = 0;
            CLayoutEntryType type = a_entry.layoutEntryType;
            FrameworkElement element;

            if (type == CLayoutEntryType.Text)
                element = new TextBlock() { TextWrapping = TextWrapping.Wrap };
            else if (type == CLayoutEntryType.Image)
                element = new Image() { Stretch = Stretch.Uniform };
            else if (type == CLayoutEntryType.Rectangle)
                element = new Rectangle();
            else if (type == CLayoutEntryType.Ellipse)
                element = new Ellipse();
            else if (type == CLayoutEntryType.Line)
                element = new Line() { X2 = 1, Stretch = Stretch.Fill, StrokeThickness = 1 };
            else if (type == CLayoutEntryType.Needle)
                element = new Rectangle() { Width = 2, Height = 50, RenderTransformOrigin = new Point(0.5, 1.0), VerticalAlignment = VerticalAlignment.Top };
            else if (type.isDecorator)
            {
                // Decorators return at once: their value is a dummy, so nothing is set from it,
                // and only their properties can make them volatile.
                a_nAddChildrenCount = 1;
                if (type == CLayoutEntryType.Border)
                    return new Border();
                if (type == CLayoutEntryType.ScrollViewer)
                    return new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
                return new Viewbox();
            }
            else if (type.isPanel)
            {
                // OverlapPanel and TablePanel both fall to the final branch and become a Grid.
                Panel panel;
                if (type == CLayoutEntryType.StackPanel)
                    panel = new StackPanel();
                else if (type == CLayoutEntryType.DockPanel)
                    panel = new DockPanel();
                else if (type == CLayoutEntryType.WrapPanel)
                    panel = new WrapPanel();
                else
                    panel = new Grid();

                // For panel entry types, getValueTypeInternal names CLayoutTableEntryPanelValue.
                CLayoutTableEntryPanelValue value = (CLayoutTableEntryPanelValue)a_entry.Value;
                CLayoutTable panelTable = value.getPanelTable(m_dataModel);
                // Children from a named panel table come first; the following entries counted by
                // childCount are appended after them.
                if (panelTable != null)
                {
                    foreach (FrameworkElement child in buildElements(panelTable.layoutEntries))
                        panel.Children.Add(child);
                }
                else if (((string)value.entryValue).Length > 0 && value.childCount == 0)
                    throw new FormatException("Panel table '" + value.entryValue + "' not found");
                a_nAddChildrenCount = value.childCount;
                return panel;
            }
            else
                return null;

            // Plain elements get their value at creation; a volatile value is set again on each
            // update.
            setValueForFrameworkElement(element, a_entry);
            CLString text = a_entry.Value.entryValue as CLString;
            a_bVolatile = text != null && m_valueResolver.isVolatile(text.rawValue);
            return element;
        }

        /// <summary>Sets the entry's resolved value on its element: text, image, fill, stroke or needle angle.</summary>
        protected virtual void setValueForFrameworkElement(FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry)
        {
            // Values that are no CLString, as for panels and decorators, set nothing.
            CLString value = a_entry.Value.entryValue as CLString;
            if (value == null)
                return;
            string strText = m_valueResolver.parseText(value.rawValue, true);
            CLayoutEntryType type = a_entry.layoutEntryType;

            if (type == CLayoutEntryType.Text)
                ((TextBlock)a_frameworkElement).Text = strText;
            else if (type == CLayoutEntryType.Image)
            {
                // An empty path leaves Source as it was. An absolute path replaces the directory
                // in Path.Combine; otherwise "img" and "a.png" give "img\a.png".
                if (strText.Length > 0)
                    ((Image)a_frameworkElement).Source = new BitmapImage(new Uri(System.IO.Path.Combine(m_strImageDirectory, strText), UriKind.RelativeOrAbsolute));
            }
            else if (type == CLayoutEntryType.Needle)
            {
                ((Shape)a_frameworkElement).Fill = Brushes.Black;
                // The text is parsed with invariant culture, so "45.5" turns the needle 45.5
                // degrees clockwise; an empty text gives 0.
                a_frameworkElement.RenderTransform = new RotateTransform(strText.Length > 0 ? double.Parse(strText, CultureInfo.InvariantCulture) : 0.0);
            }
            else if (type == CLayoutEntryType.Line)
                ((Shape)a_frameworkElement).Stroke = strText.Length > 0 ? toBrush(strText) : Brushes.Black;
            else if (a_frameworkElement is Shape)
                ((Shape)a_frameworkElement).Fill = strText.Length > 0 ? toBrush(strText) : null;
        }

        private static Brush toBrush(string a_strText)
        {
            return (Brush)new BrushConverter().ConvertFromInvariantString(a_strText);
        }

        /// <summary>
        /// Sets each property: margins, dock, table cell and highlight by their own rule, the others
        /// on the element's property of the same name if it has one.
        /// </summary>
        private void applyProperties(FrameworkElement a_element, CLayoutTableEntry a_entry)
        {
            // Thickness is a struct, so the copy gathers the four margin properties and is written
            // back once at the end. Margins without a value keep the element's current value.
            Thickness margin = a_element.Margin;
            foreach (CProperty property in a_entry.properties)
            {
                // Empty values are skipped, so the element keeps whatever that property already
                // holds.
                if (string.IsNullOrEmpty(property.Value))
                    continue;
                string strValue = m_valueResolver.parseText(property.Value, true);
                CPropertyType type = property.propertyType;

                if (type == CPropertyType.LeftMargin)
                    margin.Left = toDouble(strValue);
                else if (type == CPropertyType.TopMargin)
                    margin.Top = toDouble(strValue);
                else if (type == CPropertyType.RightMargin)
                    margin.Right = toDouble(strValue);
                else if (type == CPropertyType.BottomMargin)
                    margin.Bottom = toDouble(strValue);
                else if (type == CPropertyType.DockPanel_Dock)
                    DockPanel.SetDock(a_element, (Dock)Enum.Parse(typeof(Dock), strValue, true));
                else if (type == CPropertyType.TablePanel_row)
                    Grid.SetRow(a_element, int.Parse(strValue, CultureInfo.InvariantCulture));
                else if (type == CPropertyType.TablePanel_column)
                    Grid.SetColumn(a_element, int.Parse(strValue, CultureInfo.InvariantCulture));
                else if (type == CPropertyType.highlight)
                    a_element.Effect = string.Equals(strValue, "true", StringComparison.OrdinalIgnoreCase) ? new DropShadowEffect() { Color = Colors.Red, ShadowDepth = 0, BlurRadius = 10 } : null;
                else if (type == CPropertyType.TextDecorations)
                    a_element.GetType().GetProperty("TextDecorations").SetValue(a_element, new TextDecorationCollectionConverter().ConvertFromInvariantString(strValue), null);
                else
                {
                    // Any other property type is matched by name to a property of the element.
                    // E.g. Width "120" is converted to 120.0 by the type converter. An
                    // object-typed property such as ToolTip takes the string as is, and a missing
                    // or read-only property is ignored.
                    PropertyInfo info = a_element.GetType().GetProperty(type.name);
                    if (info != null && info.CanWrite)
                    {
                        object value = info.PropertyType == typeof(object) ? strValue : TypeDescriptor.GetConverter(info.PropertyType).ConvertFromInvariantString(strValue);
                        info.SetValue(a_element, value, null);
                    }
                }
            }
            a_element.Margin = margin;
        }

        private static double toDouble(string a_strValue)
        {
            // A comma counts as the decimal point: "12,5" gives 12.5.
            return double.Parse(a_strValue.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        /// <summary>A table panel gets as many rows and columns as its children's cells need.</summary>
        private static void addTableDefinitions(Grid a_grid)
        {
            // Counts start at 1 so a grid without children still has one cell. Children at cells
            // (0,0) and (2,1) give 3 rows and 2 columns.
            int nRows = 1, nColumns = 1;
            foreach (UIElement child in a_grid.Children)
            {
                nRows = Math.Max(nRows, Grid.GetRow(child) + 1);
                nColumns = Math.Max(nColumns, Grid.GetColumn(child) + 1);
            }
            // Auto rows and columns take the size of their largest content.
            for (int i = 0; i < nRows; i++)
                a_grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            for (int i = 0; i < nColumns; i++)
                a_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
        }
    }
}
