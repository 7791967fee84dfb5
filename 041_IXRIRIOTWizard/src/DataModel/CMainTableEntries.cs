/*
 * Value holders for the wizard's data model. Main-table entries hold a typed entryValue;
 * layout-entry values also turn a cell's text into that value in parse and back into text with
 * ToString. Most setters raise PropertyChanged for "entryValue" only when the value differs, and
 * the language-string entry also raises it on a language change. Choice and page links keep the
 * name read from the table and resolve it through the CTWizardDataModel. CTWizardPropertyType and
 * CPageTable add the wizard's own property types and page-table layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
	public class CLanguageStringMainTableEntry : CMainTableEntry
	{
		private CLString m_entryValue;

    /// <summary>
    /// Subscribing to the resource manager's language event makes bindings read the CLString again
    /// when the language changes, even though the object itself stays the same.
    /// </summary>
    public CLanguageStringMainTableEntry (string a_strTypeName, string a_strEntryValue, CommonWPFControls.CWPFLanguageResourceManager a_rm)
    {
      this.typeName = a_strTypeName;
      this.entryValue = new CLString (a_strEntryValue, a_rm);
      a_rm.languageChangedEvent += m_rm_languageChangedEvent;
    }

    void m_rm_languageChangedEvent(object sender, EventArgs e)
    {
      onPropertyChanged("entryValue");
    }

		public override object entryValue 
		{
			get
			{
				return m_entryValue;
			}
			set
			{
				// Both sides are typed object, so this compares references, and assigning the
				// CLString already held raises nothing.
				if (this.entryValue != value)
				{
					m_entryValue = (CLString)value;
					onPropertyChanged ("entryValue");
				}
			}
		}
	}

  public class CLayoutTableEntryTroDataModelLinkValue : CLayoutTableEntryValue
  {
    string m_strLink;
    public override object entryValue
    {
      get
      {
        return m_strLink;
      }

      set
      {
        if (m_strLink != (string)value)
        {
          m_strLink = (string)value;
          onPropertyChanged("entryValue");
        }
      }
    } // entryValue

    public override string ToString()
    {
      return m_strLink;
    }//ToString() 


    public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
    {
      entryValue = a_strValue;
    }//parse()    
    
  } // class CLayoutTableEntryTroDataModelLinkValue


  public class CNumberMainTableEntry : CMainTableEntry
  {
    int m_nEntryValue;

    public int minValue { get; set; }
    public int maxValue { get; set; }

    public override object entryValue
    {
      get
      {
        return m_nEntryValue.ToString();
      }
      set
      {
        // Only strings are accepted; any other type fails at this cast.
        string strValue = (string)value;

        int nValue;
        // Example: with minValue 1 and maxValue 10, "12" throws the upper-bound message and "x"
        // throws the whole-number message. "7" is stored, and the getter then returns "7". Both
        // bounds default to 0, so until they are set only 0 passes.
        if (!int.TryParse(strValue, out nValue))
        {
          throw new Exception("Bitte eine ganze Zahl eingeben!");
        }
        if (nValue < minValue)
        {
          throw new Exception("Bitte eine Zahl >= "+minValue+" eingeben!");
        }
        if (nValue > maxValue)
        {
          throw new Exception("Bitte eine Zahl <= " + maxValue + " eingeben!");
        }

        m_nEntryValue = nValue;
        // Unlike the other setters here, this one notifies even when the number has not changed.
        onPropertyChanged ("entryValue");
      }
    }

  }//class CNumberMainTableEntry

  public class CLayoutTableEntryChoiceValue : CLayoutTableEntryValue
  {
    private string m_strLinkedString;
    private CChoiceTable m_link;
    private CTWizardDataModel m_dataModel;

    public override object entryValue
    {
      get
      {
        return this.m_link;
      }

      set
      {
        if (m_link != (CChoiceTable)value)
        {
          m_link = (CChoiceTable)value;
          onPropertyChanged("entryValue");
        }
      }
    } // entryValue

    public override string ToString()
    {
      if (m_link != null)
      {
        return m_link.name;
      }
      else
      {
        return "{null}";
      }
    }//ToString() 

    /// <summary>
    /// The name from the cell is kept so the choice can be looked up again later; a null name
    /// leaves the link as it was.
    /// </summary>
    public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
    {
      m_dataModel = (CTWizardDataModel)a_parentLayoutTable.dataModel;
      if (m_strLinkedString != a_strValue)
      {
        m_strLinkedString = a_strValue;
        if (m_strLinkedString != null)
        {
          entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
        }
      }
      a_parentLayoutTable.dataModel.layoutTables.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(layoutTables_CollectionChanged);
    }//parse()

    /// <summary>
    /// When layout tables are added or removed, the link is looked up again by its kept name. A
    /// choice table that appears later is picked up, and a removed one gives whatever
    /// getChoiceFromName returns.
    /// </summary>
    void layoutTables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      onPropertyChanged("entryValue");
      if (m_strLinkedString != null)
      {
        entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
      }
    }

  }//CLayoutTableEntryChoiceValue

  public class CLayoutTableEntryNextModeValue : CLayoutTableEntryValue
  {
    private NextMode m_mode;

    public override object entryValue
    {
      get { return m_mode; }
      set
      {
        if (m_mode != (NextMode)value)
        {
          m_mode = (NextMode)value;
          onPropertyChanged("entryValue");
        }
      }
    } // entryValue

    public override string ToString()
    {
      return m_mode.ToString();
    }//ToString() 

    /// <summary>
    /// An empty cell means No. Otherwise the trimmed text must name a NextMode member exactly,
    /// since Enum.Parse is case-sensitive here and throws ArgumentException for anything else.
    /// Parsing sets the field directly and raises no change.
    /// </summary>
    public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
    {
      if(String.IsNullOrEmpty(a_strValue))
      {
        m_mode = NextMode.No;
      }
      else
      {
        m_mode = (NextMode)Enum.Parse(typeof(NextMode), a_strValue.Trim());
      }
    }//parse()

  }//CLayoutTableEntryNextModeValue

  public class CLayoutTableEntryPageLinkValue : CLayoutTableEntryValue
  {
    private CPageTableLink m_entryValue;


    public override object entryValue
    {
      get
      {
        return m_entryValue;
      }
      set
      {
        // The change handler moves from the old link to the new one, so edits inside the current
        // link show up as a change of entryValue.
        if (m_entryValue != value)
        {
          if (m_entryValue != null)
          {
            m_entryValue.PropertyChanged -= m_entryValue_PropertyChanged;
          }
          m_entryValue = (CPageTableLink)value;
          if (m_entryValue != null)
          {
            m_entryValue.PropertyChanged += m_entryValue_PropertyChanged;
          }
          onPropertyChanged("entryValue");
        }
      }
    }

    void m_entryValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      onPropertyChanged("entryValue");
    }

    public override string ToString()
    {
      if (m_entryValue != null)
      {
        return m_entryValue.ToString();
      }
      else
      {
        return "{null}";
      }
    }//ToString()

    public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
    {
      // A fresh link is stored first and gets its text afterwards, so the change is raised once
      // more after linkedString is set.
      this.entryValue = new CPageTableLink((CTWizardDataModel)a_parentLayoutTable.dataModel);
      m_entryValue.linkedString = a_strValue;
      onPropertyChanged("entryValue");
    }//parse()

    public override string getValueColumnText()
    {
      // Returns the text as written in the table, not the page it resolves to.
      return m_entryValue.linkedString;
    }//getValueColumnText()

  }//CLayoutTableEntryPageLinkValue

  public class CPageTableLinkMainTableEntry : CMainTableEntry
  {
    CPageTableLink m_entryValue;

    public CPageTableLinkMainTableEntry (string a_strTypeName, string a_strLink, CTWizardDataModel a_dataModel)
    {
      this.typeName = a_strTypeName;
      // The link's text is set in its initializer before the entry stores the link. This entry
      // does not listen to later changes inside the link.
      this.entryValue = new CPageTableLink (a_dataModel) { linkedString = a_strLink };
    }

    #region CPageTableLinkMainTableEntry Members

    public override object entryValue
    {
      get
      {
        return m_entryValue;
      }
      set
      {
        if (m_entryValue != value)
        {
          m_entryValue = (CPageTableLink)value;
          onPropertyChanged("entryValue");
        }
      }
    }
    #endregion
  }

	public class CStringMainTableEntry : CMainTableEntry
	{
		private string m_strEntryValue;

		public override object entryValue 
		{
			get
			{
				return m_strEntryValue;
			}
			set
			{
				// Casting to string makes != compare the contents rather than the references.
				if (m_strEntryValue != (string)value)
				{
					m_strEntryValue = (string)value;
					onPropertyChanged ("entryValue");
				}
			}
		}
	}

  public class CTWizardPropertyType : CPropertyType
  {
    public static readonly CTWizardPropertyType MaxDropDownHeight = new CTWizardPropertyType();
    public static readonly CTWizardPropertyType Persistence = new CTWizardPropertyType();
   
    /// <summary>
    /// Maps the two wizard-only property types to the plain CProperty class; getTypeOfProperty
    /// falls back to the base mapping for any other type.
    /// </summary>
    private static readonly Dictionary<CPropertyType, Type> PROPERTY_TYPES 
                        = new Dictionary<CPropertyType, Type>
                        { 
                          { MaxDropDownHeight, typeof (CProperty) }, 
                          { Persistence, typeof (CProperty) }
                        } ;

    /// <summary>
    /// The constructor is protected, so new property types come only from the static fields here or
    /// from subclasses.
    /// </summary>
    protected CTWizardPropertyType() { }//ctor

    protected override Type getTypeOfProperty()
    {
      if (PROPERTY_TYPES.ContainsKey(this))
      {
        return PROPERTY_TYPES[this];
      }
      else
      {
        return base.getTypeOfProperty();
      }
    }//getTypeOfProperty()

  }//CTWizardPropertyType

  public abstract class CPageTable : CLayoutTable 
  {
    /// <summary>
    /// Entries of every page table are created as CTWizardLayoutTableEntry.
    /// </summary>
    protected override System.Type entryType
    {
      get
      {
        return typeof(CTWizardLayoutTableEntry);
      }
    }

    /// <summary>
    /// Page tables keep their entries in Type and Value columns.
    /// </summary>
    public CPageTable(string a_strTableName, CTWizardDataModel a_dataModel)
      : base(a_strTableName, "Type", "Value", a_dataModel) { }//ctor

    public CPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, "Type", "Value", a_dataModel) { }//ctor

    public override void saveToTable(CTurboDataTable a_table)
    {
      a_table.addColumn("ID");
      a_table.addColumn("Type");
      a_table.addColumn("Value");

      // A row with ID 0 naming the page's class is written ahead of the entries the base class
      // saves, so the class comes first in the table.
      a_table.addRow(new string[] { "0", "Class", getClass() });

      base.saveToTable(a_table);

    }//saveToTable

    /// <summary>
    /// Each concrete page table returns the class name that goes into that first row.
    /// </summary>
    internal abstract string getClass();

  }//abstract CPageTable



}
