/*
 * Defines the fixed set of element properties a layout entry can set, and the object that holds
 * one such property's raw text. Each static field is one shared instance. An entry finds its
 * property by matching propertyType, and a table's constructor matches a column to a type by that
 * type's name. typeOfProperty tells CLayoutTableEntry.generateNewProperty which class to create
 * for a type, so a subclass can give its own types a CProperty subclass.
 */
using System;
using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// Enum-like class of the properties an entry can set on its element; a property is stored in
    /// the table's column of the same name. Derived classes add their own.
    /// </summary>
    public class CPropertyType : CEnumLike
    {
        public static readonly CPropertyType Width = new CPropertyType();
        public static readonly CPropertyType Height = new CPropertyType();
        public static readonly CPropertyType MinWidth = new CPropertyType();
        public static readonly CPropertyType MinHeight = new CPropertyType();
        public static readonly CPropertyType MaxWidth = new CPropertyType();
        public static readonly CPropertyType MaxHeight = new CPropertyType();
        public static readonly CPropertyType LeftMargin = new CPropertyType();
        public static readonly CPropertyType TopMargin = new CPropertyType();
        public static readonly CPropertyType RightMargin = new CPropertyType();
        public static readonly CPropertyType BottomMargin = new CPropertyType();
        public static readonly CPropertyType HorizontalAlignment = new CPropertyType();
        public static readonly CPropertyType VerticalAlignment = new CPropertyType();
        public static readonly CPropertyType IsEnabled = new CPropertyType();
        public static readonly CPropertyType Opacity = new CPropertyType();
        public static readonly CPropertyType ToolTip = new CPropertyType();
        public static readonly CPropertyType Background = new CPropertyType();
        public static readonly CPropertyType Foreground = new CPropertyType();
        public static readonly CPropertyType FontSize = new CPropertyType();
        public static readonly CPropertyType FontWeight = new CPropertyType();
        public static readonly CPropertyType TextDecorations = new CPropertyType();
        public static readonly CPropertyType DockPanel_Dock = new CPropertyType();
        public static readonly CPropertyType TablePanel_row = new CPropertyType();
        public static readonly CPropertyType TablePanel_column = new CPropertyType();
        /// <summary>Editor marker: the entry is highlighted in the preview.</summary>
        public static readonly CPropertyType highlight = new CPropertyType();

        /// <summary>
        /// Protected so that instances come only from the static fields here and in derived
        /// classes.
        /// </summary>
        protected CPropertyType()
        { }

        public Type typeOfProperty { get { return getTypeOfProperty(); } }

        /// <summary>
        /// generateNewProperty creates the returned type through Activator.CreateInstance and casts
        /// it to CProperty, so an override must return a CProperty subclass with a public
        /// parameterless constructor.
        /// </summary>
        protected virtual Type getTypeOfProperty()
        {
            return typeof(CProperty);
        }
    }

    /// <summary>One property of an entry: its type and its raw value, which may hold {links}.</summary>
    public class CProperty : INotifyPropertyChanged
    {
        private CPropertyType m_propertyType;
        private string m_strValue;

        /// <summary>
        /// Unlike Value, this setter raises PropertyChanged even when the same type is set again.
        /// </summary>
        public CPropertyType propertyType
        {
            get { return m_propertyType; }
            set { m_propertyType = value; onPropertyChanged("propertyType"); }
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change. generateNewProperty sets it to an empty
        /// string, so a new property starts at "" rather than null, and saveToTable writes this
        /// text to the column named after the type.
        /// </summary>
        public string Value
        {
            get { return m_strValue; }
            set
            {
                if (m_strValue != value)
                {
                    m_strValue = value;
                    onPropertyChanged("Value");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }
}
