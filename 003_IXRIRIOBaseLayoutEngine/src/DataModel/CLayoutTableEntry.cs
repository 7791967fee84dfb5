using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// One row of a layout table: its id, element kind, condition (empty: always), value, and the
    /// properties set on its element.
    /// </summary>
    public class CLayoutTableEntry : INotifyPropertyChanged
    {
        private int m_nId;
        private CLayoutEntryType m_layoutEntryType;
        private string m_strCondition = "";
        private CLayoutTableEntryValue m_value;

        public CLayoutTableEntry()
        {
            properties = new ObservableCollection<CProperty>();
        }

        /// <summary>A new entry of that type in a_table (not yet added to it), with an empty value.</summary>
        public CLayoutTableEntry(CLayoutEntryType a_type, CLayoutTable a_table)
            : this()
        {
            layoutEntryType = a_type;
            Value.parse("", a_table);
        }

        public int id
        {
            get { return m_nId; }
            set { if (m_nId != value) { m_nId = value; onPropertyChanged("id"); } }
        }

        /// <summary>Setting another type gives the entry a new, empty value of that type's value class.</summary>
        public CLayoutEntryType layoutEntryType
        {
            get { return m_layoutEntryType; }
            set
            {
                if (m_layoutEntryType != value)
                {
                    m_layoutEntryType = value;
                    if (value != null && (m_value == null || m_value.GetType() != value.valueType))
                        Value = (CLayoutTableEntryValue)Activator.CreateInstance(value.valueType);
                    onPropertyChanged("layoutEntryType");
                }
            }
        }

        public string condition
        {
            get { return m_strCondition; }
            set { if (m_strCondition != value) { m_strCondition = value ?? ""; onPropertyChanged("condition"); } }
        }

        public CLayoutTableEntryValue Value
        {
            get { return m_value; }
            set
            {
                if (m_value != null)
                    m_value.PropertyChanged -= m_value_PropertyChanged;
                m_value = value;
                if (m_value != null)
                    m_value.PropertyChanged += m_value_PropertyChanged;
                onPropertyChanged("Value");
            }
        }

        public ObservableCollection<CProperty> properties { get; private set; }

        /// <summary>A new, empty property of the class the property type names.</summary>
        public CProperty generateNewProperty(CPropertyType a_propertyType)
        {
            CProperty property = (CProperty)Activator.CreateInstance(a_propertyType.typeOfProperty);
            property.propertyType = a_propertyType;
            property.Value = "";
            return property;
        }

        /// <summary>The property of that type, null if the entry does not set it.</summary>
        public CProperty getProperty(CPropertyType a_propertyType)
        {
            foreach (CProperty property in properties)
            {
                if (property.propertyType == a_propertyType)
                    return property;
            }
            return null;
        }

        private void m_value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("Value");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }
}
