using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// How the layout control treats an entry's condition: None (the entry is no element, e.g.
    /// a navigation entry, whose condition its owner evaluates), Element (the condition shows or
    /// hides the element) or Panel (the same for an element that holds children).
    /// </summary>
    public enum ConditionType
    {
        None,
        Element,
        Panel,
    }

    /// <summary>
    /// Enum-like class of the element kinds a layout table row can describe. Derived classes add
    /// their own kinds and answer for them through the protected ...Internal methods.
    /// </summary>
    public class CLayoutEntryType : CEnumLike
    {
        public static readonly CLayoutEntryType Text = new CLayoutEntryType();
        public static readonly CLayoutEntryType Image = new CLayoutEntryType();
        public static readonly CLayoutEntryType Border = new CLayoutEntryType();
        public static readonly CLayoutEntryType ScrollViewer = new CLayoutEntryType();
        public static readonly CLayoutEntryType Viewbox = new CLayoutEntryType();
        public static readonly CLayoutEntryType StackPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType DockPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType WrapPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType OverlapPanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType TablePanel = new CLayoutEntryType();
        public static readonly CLayoutEntryType Rectangle = new CLayoutEntryType();
        public static readonly CLayoutEntryType Ellipse = new CLayoutEntryType();
        public static readonly CLayoutEntryType Needle = new CLayoutEntryType();
        public static readonly CLayoutEntryType Line = new CLayoutEntryType();

        protected CLayoutEntryType()
        { }

        /// <summary>Decorators take the one entry that follows them as their child.</summary>
        public bool isDecorator
        {
            get { return this == Border || this == ScrollViewer || this == Viewbox; }
        }

        /// <summary>Panels take their children from a panel table or from the entries that follow.</summary>
        public bool isPanel
        {
            get { return this == StackPanel || this == DockPanel || this == WrapPanel || this == OverlapPanel || this == TablePanel; }
        }

        public bool supportsProperties { get { return supportsPropertiesInternal(); } }
        public IList<CPropertyType> supportedPropertyTypes { get { return getSupportedPropertiesInternal(); } }
        public Type valueType { get { return getValueTypeInternal(); } }
        public ConditionType conditionType { get { return getConditionTypeInternal(); } }

        /// <summary>The type among a_possibleTypes whose name is a_strName (case ignored), else null.</summary>
        public static CLayoutEntryType parse(string a_strName, IEnumerable<CLayoutEntryType> a_possibleTypes)
        {
            string strName = (a_strName ?? "").Trim();
            return a_possibleTypes.FirstOrDefault(t => string.Equals(t.name, strName, StringComparison.OrdinalIgnoreCase));
        }

        private static readonly CPropertyType[] COMMON_PROPERTIES = new CPropertyType[] {
            CPropertyType.Width, CPropertyType.Height, CPropertyType.MinWidth, CPropertyType.MinHeight,
            CPropertyType.MaxWidth, CPropertyType.MaxHeight, CPropertyType.LeftMargin, CPropertyType.TopMargin,
            CPropertyType.RightMargin, CPropertyType.BottomMargin, CPropertyType.HorizontalAlignment,
            CPropertyType.VerticalAlignment, CPropertyType.IsEnabled, CPropertyType.Opacity, CPropertyType.ToolTip,
            CPropertyType.Background, CPropertyType.DockPanel_Dock, CPropertyType.TablePanel_row,
            CPropertyType.TablePanel_column, CPropertyType.highlight,
        };

        private static readonly CPropertyType[] TEXT_PROPERTIES = COMMON_PROPERTIES.Concat(new CPropertyType[] {
            CPropertyType.Foreground, CPropertyType.FontSize, CPropertyType.FontWeight, CPropertyType.TextDecorations,
        }).ToArray();

        protected virtual bool supportsPropertiesInternal()
        {
            return true;
        }

        protected virtual IList<CPropertyType> getSupportedPropertiesInternal()
        {
            return this == Text ? TEXT_PROPERTIES : COMMON_PROPERTIES;
        }

        /// <summary>Texts, images and shapes hold a text (a resolved path, brush or angle); panels name their children.</summary>
        protected virtual Type getValueTypeInternal()
        {
            if (isPanel)
                return typeof(CLayoutTableEntryPanelValue);
            if (isDecorator)
                return typeof(CLayoutTableEntryDummyValue);
            return typeof(CLayoutTableEntryLStringValue);
        }

        protected virtual ConditionType getConditionTypeInternal()
        {
            return (isPanel || isDecorator) ? ConditionType.Panel : ConditionType.Element;
        }
    }
}
