/*
 * Layout table for one wizard choice: each layout entry is an option, and its id is the option's
 * value. It keeps a backing table with ID, ElementType, ElementValue and Default columns, takes
 * the default option from the row marked Default "True", and tracks the currently chosen id.
 * Setting currentValue raises property-changed. Once setPersistenceKey has supplied a key, each
 * change also stores the id in the current user's registry under a key that includes the data
 * model's family, and setPersistenceKey first loads any stored id.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.Res;

using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;

using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using Microsoft.Win32;

namespace IXRIRIO.TWizard.DataModel
{
	public class CChoiceTable : CLayoutTable
    {
        private CTurboDataTable m_table;
        private int m_nDefaultValue;
        private int m_nCurrentValue;

		protected override Type entryType
        {
            get
            {
                return typeof(CTWizardLayoutTableEntry);
            }
        }

        public int defaultValue {
            get {
                return m_nDefaultValue;
            }
            set {
                if (m_nDefaultValue != value) {
                    m_nDefaultValue = value;
                    this.onPropertyChanged("defaultValue");
                }
            }
        }

        public CChoiceTable(String a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, "ElementType", "ElementValue", a_dataModel)
        {
            this.m_table = new CTurboDataTable(a_strTableName);
            this.m_table.addColumn("ID");
            this.m_table.addColumn("ElementType");
            this.m_table.addColumn("ElementValue");
            this.m_table.addColumn("Default");
        }

        /// <summary>
        /// When loading from a table, the first row whose Default column is "True" supplies both
        /// the default and the starting current value through its ID. With no such row, both stay
        /// 0.
        /// </summary>
        public CChoiceTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, "ElementType", "ElementValue", a_dataModel)
        {
            this.m_table = a_table;

            int nDefaultRow = this.m_table.findRowIndex("Default", "True");
            if (nDefaultRow >= 0)
            {
                this.defaultValue = Int32.Parse(this.m_table.getItem("ID", nDefaultRow));
                this.currentValue = this.defaultValue;
            }
        }

        public int currentValue
        {
            get
            {
                return m_nCurrentValue;
            }

            set
            {
                // Equal values are ignored, so no change event or registry write happens.
                if (this.m_nCurrentValue != value)
                {
                    this.m_nCurrentValue = value;
                    this.onPropertyChanged("currentValue");
                    this.saveValueToRegistry();
                }
            }
        }

        private int currentRowIndex
        {
            get
            {
                // Row holding the current id, or a negative index when no ID cell matches.
                return this.m_table.findRowIndex("ID", this.currentValue.ToString());
            }
        }

        /// <summary>
        /// Falls back to the current id as text when the column name is empty, no row matches the
        /// id, or the column is absent. For example, with currentValue 2 and a row whose ID is "2",
        /// getValue("ElementValue") returns that row's ElementValue.
        /// </summary>
        public String getValue(String a_strColumn)
        {
            if (String.IsNullOrEmpty(a_strColumn))
                return this.currentValue.ToString();

            if (this.currentRowIndex < 0)
                return this.currentValue.ToString();

            if (this.m_table.containsColumn(a_strColumn))
                return this.m_table.getItem(a_strColumn, this.currentRowIndex);

            return this.currentValue.ToString();

        }

        public CTurboDataTable table
        {
            get
            {
                return this.m_table;
            }
        }

		public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
		{
			return ALLOWED_PAGE_ENTRY_TYPES;
		}

		/// <summary>
		/// Option content may be any of these types, including nested choices, media players and
		/// wait animations.
		/// </summary>
		private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = new CLayoutEntryType[] {
				CLayoutEntryType.Text,
				CLayoutEntryType.Image,
				CLayoutEntryType.Border,
				CLayoutEntryType.ScrollViewer,
				CLayoutEntryType.StackPanel,
				CLayoutEntryType.DockPanel,
				CLayoutEntryType.WrapPanel,
				CLayoutEntryType.OverlapPanel,
				CLayoutEntryType.TablePanel,
				CLayoutEntryType.Rectangle,
				CLayoutEntryType.Ellipse,
				CLayoutEntryType.Needle,
				CLayoutEntryType.Line,
                CLayoutEntryType.Viewbox,
                CTWizardLayoutEntryType.Choice,
                CTWizardLayoutEntryType.MediaPlayer,
                CTWizardLayoutEntryType.WaitAnimation};

		public override void saveToTable(CTurboDataTable a_table)
		{
			a_table.addColumn("ID");
			a_table.addColumn("ElementType");
			a_table.addColumn("ElementValue");

			base.saveToTable(a_table);
			int index = 0;
			// Default is written after the base rows: the i-th row gets "True" when the i-th
			// entry's id equals defaultValue, matching what the table constructor reads back.
			a_table.addColumn("Default");
			foreach (CLayoutTableEntry entry in this.layoutEntries) {
				a_table.setItem("Default", index, (entry.id == this.defaultValue).ToString());

				index++;
			}

		}




        private String m_strPersistenceKey;
        internal void setPersistenceKey(String a_strPersistenceKey)
        {
            this.m_strPersistenceKey = a_strPersistenceKey;
            // Loads a stored id first, then saves, so the registry holds the current id even when
            // nothing was stored or the load left the value unchanged.
            this.loadValueFromRegistry();
            this.saveValueToRegistry();
        }

        private void loadValueFromRegistry()
        {
            if (String.IsNullOrEmpty(this.m_strPersistenceKey))
                return;

            String keyname = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + ((CTWizardDataModel)this.dataModel).family + @"\TWizard";

            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyname);
            if (regKey != null)
            {                
                // The stored value is cast to int, matching the int written by
                // saveValueToRegistry.
                object regVal = regKey.GetValue(this.m_strPersistenceKey);
                if (regVal != null)
                {
                    this.currentValue = (int)regVal;
                }
                regKey.Close();
            }
        }
        private void saveValueToRegistry()
        {
            if (String.IsNullOrEmpty(this.m_strPersistenceKey))
                return;

            String keyname = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + ((CTWizardDataModel)this.dataModel).family + @"\TWizard";

            // CreateSubKey opens the key, or creates it when absent.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(keyname);
            if (regKey != null)
            {
                regKey.SetValue(this.m_strPersistenceKey, this.currentValue);
                regKey.Close();
            }

        }



    }
}
