using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Trovis500x_TV4
{
  /// <summary>
  /// This class should be a window.
  /// </summary>
  public partial class CMediumDataWindow : Window, INotifyPropertyChanged
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public CMediumDataWindow(IApplicationInfo a_applicationInfo)
    {
      // Needed for .NET Designer.
      InitializeComponent();

      // Get icon from the MainWindow to ensure compatibility to the Task Manager.
      Icon = Application.Current.MainWindow.Icon;

      CStaticLanguage.rm.translateControl(this);
      // Bindings in the XAML resolve against this window's own properties.
      this.DataContext = this;

      // The message box provider and application title used by all handlers come from this object.
      m_applicationInfo = a_applicationInfo;
    }


    /// <summary>
    /// Property change event handler.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// This method calls the interested event listeners.
    /// </summary>
    /// <param name="a_strPropertyName">Name of changed property.</param>
    protected void raisePropertyChangedEvent(string a_strPropertyName)
    {
      // No listeners means no event is raised.
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(a_strPropertyName));
      }
    }


    /// <summary>
    /// This subroutine shortens values that are too long.
    /// </summary>
    /// <param name="a_dependencyObject">Values depending on this object have to be coerced.</param>
    /// <param name="a_baseValue">Old value.</param>
    private static object CoerceValue(DependencyObject a_dependencyObject, object a_baseValue)
    {
      // Coerce callback for nameID. Every value set on nameID passes through here before it is
      // stored, whether it comes from the text box binding or from code.
      string strBaseValue = (string)a_baseValue;

      // Names longer than NameIdMaxLength are cut to their first characters. A 15-character name
      // is stored as its first 11, and the bound text box then shows the shortened text.
      if (strBaseValue.Length > NameIdMaxLength)
      {
        return (strBaseValue.Substring(0, NameIdMaxLength));
      }

      return (a_baseValue);
    }


    /// <summary>
    /// The SelectionChanged handler loads the data elements of the selected row.
    /// </summary>
    /// <param name="a_sender">Sender object.</param>
    private void m_ctrlListView_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
    {
      // An empty list has no row to load, so the detail fields keep their previous values.
      if (m_ctrlListView.Items.Count <= 0)
      {
        return;
      }

      // When the selection is cleared, for example after the item source is replaced, the first
      // row is selected. Setting the index raises this handler again, so row 0 is loaded by the
      // nested call and again below.
      if (m_ctrlListView.SelectedIndex < 0)
      {
        m_ctrlListView.SelectedIndex = 0;
      }

      loadDataRow(m_ctrlListView.SelectedIndex);
    }


    /// <summary>
    /// The OpenDatabaseButton input handler is responsible for opening other databases than the currently 
    /// loaded one.
    /// </summary>
    /// <param name="a_sender">Sender object.</param>
    private void OpenDatabaseButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
    {
      // Try to show the last used path at first ...
      string strInitialDirPath = CAction.settings["LastSavedDirectoryPath"].ToString();

      // LastSavedDirectoryPath holds a file path, because the full FileName is written back below.
      // So existence is tested with File.Exists, and the folder is taken from it later.
      if (!System.IO.File.Exists(strInitialDirPath))
      {
        // ... the actually used container database ...
        strInitialDirPath = CAction.getCurrentlyUsedDatabaseFilePath(m_applicationInfo, "5006");
      }

      if (!System.IO.File.Exists(strInitialDirPath))
      {
        // ... a hardcoded database ...
        strInitialDirPath = CAction.getCurrentlyUsedDatabaseFilePath(m_applicationInfo, "5007");
      }

      OpenFileDialog openFileDialog = new OpenFileDialog()
      {
        InitialDirectory = System.IO.Path.GetDirectoryName(strInitialDirPath),
        Filter = CStaticLanguage.rm.getString("ContainerDatabase") + "|*.xml",
      };

      // ShowDialog returns bool?, and both false and null mean the user cancelled.
      if (openFileDialog.ShowDialog() == true)
      {
        // The chosen file is remembered before its table is read, so a file without gas data still
        // becomes the next starting point.
        CAction.settings["LastSavedDirectoryPath"] = openFileDialog.FileName;
        CAction.settings.Save();

        CTurboDataTable loadTable = CAction.getTurboDataTable(m_applicationInfo, "Gas", openFileDialog.FileName);

        // A null result leaves dataTable and databaseName unchanged, so the list keeps showing the
        // previous database.
        if (loadTable == null)
        {
          ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show
          (
            CStaticLanguage.rm.getString("strDBnoData"),
            m_applicationInfo.applicationTitle,
            ProviderMessageBoxButtons.OK,
            ProviderMessageBoxIcon.Information
          );

          return;
        }

        // The table is replaced before reloadData runs, because reloadData reads dataTable.
        dataTable = loadTable;
        databaseName = System.IO.Path.GetFileName(openFileDialog.FileName);

        reloadData();
      }
    }


    /// <summary>
    /// The Window Loaded handler does the initialization of the behavioural logic.
    /// </summary>
    /// <param name="a_sender">Sender object.</param>
    private void Window_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
    {
      // Nothing is shown until the caller has set dataTable before the window loads.
      reloadData();
    }


    private double convertStringToDouble(string a_strValue)
    {
      // A comma is turned into a point so that "1,5" and "1.5" both parse as 1.5 under the
      // invariant culture. Float accepts a sign, an exponent and surrounding white space, but no
      // group separators, so "1.000,5" becomes "1.000.5" and does not parse.
      return (Double.Parse(a_strValue.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture));
    }


    /// <summary>
    /// This method reads the Turbosoft dataset of medium data from the given row.
    /// </summary>
    /// <param name="a_nRowIndex">Selected index from the list view.</param>
    private void loadDataRow(int a_nRowIndex)
    {
      if (dataTable.getRowCount() < a_nRowIndex)
      {
        return;
      }

      // An IOException or a value that convertStringToDouble can't read is shown to the user.
      try
      {
        String[] strRow = dataTable.getRow(a_nRowIndex);

        // This assignment goes through CoerceValue, so a name longer than 11 characters is held
        // and later saved in its shortened form.
        this.nameID = strRow[dataTable.indexOfColumn("Gas")];
        this.mediumCodeValue = strRow[dataTable.indexOfColumn("Media")];
        // Fields are set in order, so if a later value fails to parse, the earlier fields already
        // hold the new row's values.
        this.operatingPressureValue = convertStringToDouble(strRow[dataTable.indexOfColumn("Druck")]);
        this.rhoFluidValue = convertStringToDouble(strRow[dataTable.indexOfColumn("DichteFL")]);
        this.rhoMixedValue = convertStringToDouble(strRow[dataTable.indexOfColumn("Mischdichte")]);
        this.rhoStandardGasValue = convertStringToDouble(strRow[dataTable.indexOfColumn("DichteGN")]);
        this.rhoContainerValue = convertStringToDouble(strRow[dataTable.indexOfColumn("DichteGB")]);
        this.rhoMeasuringLineValue = convertStringToDouble(strRow[dataTable.indexOfColumn("DichteGL")]);
      }
      catch (System.IO.IOException ioException)
      {
        ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ioException.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
      }
      catch (FormatException formatException)
      {
        ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(formatException.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
      }
    }


    /// <summary>
    /// This method copies the complete dataset of medium data.
    /// </summary>
    private void reloadData()
    {
      if (dataTable == null)
      {
        return;
      }

      // The list is only rebuilt while isLoadingData is true; otherwise the previous list stays
      // bound.
      if (isLoadingData)
      {
        // The array is sized to the row count, so a row whose read throws IOException stays null
        // in the list.
        mediumDataList = new CMediumDataRow[dataTable.getRowCount()];

        for (int nCurRow = 0; nCurRow < dataTable.getRowCount(); ++nCurRow)
        {
          try
          {
            string[] arrCurrentRow = dataTable.getRow(nCurRow);

            mediumDataList[nCurRow] = new CMediumDataRow()
            {
              mediumKey = arrCurrentRow[dataTable.indexOfColumn("Gas")],
              mediumTag = arrCurrentRow[dataTable.indexOfColumn("Media")],
              mediumPressure = arrCurrentRow[dataTable.indexOfColumn("Druck")],
              mediumLiquidDensity = arrCurrentRow[dataTable.indexOfColumn("DichteFL")]
            };
          }
          catch (System.IO.IOException ioException)
          {
            ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ioException.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
          }
        }

        // Selecting row 0 raises SelectionChanged, which fills the detail fields from the first
        // row.
        m_ctrlListView.SelectedIndex = 0;
      }
    }


    /// <summary>
    /// This method adds new medium data row to the dataset.
    /// If medium data row with the same item name already exists, data can be overwritten or job can be aborted.
    /// </summary>
    /// <param name="a_table">TurboDataSet of container data.</param>
    /// <returns>true if save operation was successful</returns>
    public bool saveDataRow(CTurboDataTable a_table)
    {
      // Only declining the overwrite makes this false.
      bool bIsSaved = true;

      try
      {
        // Missing columns are added first, so every setItem below finds its column. An empty table
        // gains all ten columns.
        if (!a_table.containsColumn("ID"))
        {
          a_table.addColumn("ID");
        }

        if (!a_table.containsColumn("Hersteller"))
        {
          a_table.addColumn("Hersteller");
        }

        if (!a_table.containsColumn("Gas"))
        {
          a_table.addColumn("Gas");
        }

        if (!a_table.containsColumn("Druck"))
        {
          a_table.addColumn("Druck");
        }

        if (!a_table.containsColumn("DichteGN"))
        {
          a_table.addColumn("DichteGN");
        }

        if (!a_table.containsColumn("DichteFL"))
        {
          a_table.addColumn("DichteFL");
        }

        if (!a_table.containsColumn("DichteGB"))
        {
          a_table.addColumn("DichteGB");
        }

        if (!a_table.containsColumn("DichteGL"))
        {
          a_table.addColumn("DichteGL");
        }

        if (!a_table.containsColumn("Mischdichte"))
        {
          a_table.addColumn("Mischdichte");
        }

        if (!a_table.containsColumn("Media"))
        {
          a_table.addColumn("Media");
        }

        // A negative index means no row has this name in the "Gas" column, so the new row is
        // simply appended.
        int nCurrIndex = a_table.findRowIndex(a_table.indexOfColumn("Gas"), this.nameID);

        if (nCurrIndex >= 0)
        {
          // $DBITEMNAME$ in the translated text is replaced by the medium name.
          string strMessageWithVariable = CStaticLanguage.rm.getString("strDataOverwrite").Replace("$DBITEMNAME$", this.nameID);
          ProviderMessageBoxResultEx messageBoxResultEx = ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(strMessageWithVariable, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Information);

          if (messageBoxResultEx == ProviderMessageBoxResultEx.Yes)
          {
            // The old row is removed before the new ID is computed, so the replacement gets a new
            // ID at the end instead of keeping its old one.
            a_table.deleteRow(nCurrIndex);
          }
          else
          {
            bIsSaved = false;
          }
        }

        if (bIsSaved)
        {
          // Sorting by ID makes the last row the one whose ID is read as the highest.
          a_table.sort("ID");

          // An empty table starts numbering at "0".
          string strNewIndex = "0";

          if (a_table.getRowCount() > 0)
          {
            // The last ID plus one gives the new ID, so "7" becomes "8". An empty or non-numeric
            // last ID leaves "0", as in an empty table.
            int nOldIndex;
            if (int.TryParse(
                                      a_table.getRow(a_table.getRowCount() - 1)[a_table.indexOfColumn("ID")]          // old index
                                    , System.Globalization.NumberStyles.Integer
                                    , System.Globalization.CultureInfo.InvariantCulture
                                    , out nOldIndex))
            {
              strNewIndex = (nOldIndex + 1).ToString();     // old index + 1 = new index
            }
          }

          // The new row is appended, so getRowCount() - 1 addresses it in every setItem below.
          a_table.addRow();

          a_table.setItem("ID", a_table.getRowCount() - 1, strNewIndex);
          a_table.setItem("Gas", a_table.getRowCount() - 1, this.nameID);
          a_table.setItem("Hersteller", a_table.getRowCount() - 1, this.manufacturerID);
          a_table.setItem("Media", a_table.getRowCount() - 1, this.mediumCodeValue);
          // double.ToString() uses the current culture, so 1.5 may be written as "1,5".
          // convertStringToDouble reads either form back.
          a_table.setItem("Druck", a_table.getRowCount() - 1, this.operatingPressureValue.ToString());
          a_table.setItem("DichteFL", a_table.getRowCount() - 1, this.rhoFluidValue.ToString());
          a_table.setItem("Mischdichte", a_table.getRowCount() - 1, this.rhoMixedValue.ToString());
          a_table.setItem("DichteGN", a_table.getRowCount() - 1, this.rhoStandardGasValue.ToString());
          a_table.setItem("DichteGB", a_table.getRowCount() - 1, this.rhoContainerValue.ToString());
          a_table.setItem("DichteGL", a_table.getRowCount() - 1, this.rhoMeasuringLineValue.ToString());
        }
      }
      catch (System.IO.IOException ioException)
      {
        ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ioException.Message, m_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
      }

      return bIsSaved;
    }


    private IXRIRIO.TurboDataSet.CTurboDataTable _dataTable;
    /// <summary>
    /// Plain property without change notification; the list only picks up a new table through
    /// reloadData.
    /// </summary>
    public IXRIRIO.TurboDataSet.CTurboDataTable dataTable
    {
      get { return _dataTable; }
      set { _dataTable = value; }
    }

    private string m_databaseName;
    public string databaseName
    {
      get { return m_databaseName; }
      set 
      { 
        // The event is raised only when the name actually changes, so setting the same name again
        // does not refresh the bound text.
        if (m_databaseName != value)
        {
          m_databaseName = value;
          this.raisePropertyChangedEvent("databaseName");
        }
      }
    }

    /// <summary>
    /// Identifies the nameID dependency property.
    /// </summary>
    public static DependencyProperty nameIDProperty = DependencyProperty.Register("nameID", typeof(string), typeof(CMediumDataWindow), new PropertyMetadata("MYNAME", null, CoerceValue));

    /// <summary>
    /// Gets or sets the name ID, or database item name of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string nameID
    {
      get { return (string)GetValue(nameIDProperty); }
      set { SetValue(nameIDProperty, value); }
    }

    /// <summary>
    /// Identifies the manufacturerID dependency property.
    /// </summary>
    public static DependencyProperty manufacturerIDProperty = DependencyProperty.Register("manufacturerID", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata("MYNAME"));

    /// <summary>
    /// Gets or sets the manufacturer ID or database item name of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string manufacturerID
    {
      get { return (string)GetValue(manufacturerIDProperty); }
      set { SetValue(manufacturerIDProperty, value); }
    }

    /// <summary>
    /// Identifies the mediumCodeValue dependency property.
    /// </summary>
    public static DependencyProperty mediumCodeValueProperty = DependencyProperty.Register("mediumCodeValue", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the mediumCodeValue of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string mediumCodeValue
    {
      get { return (string)GetValue(mediumCodeValueProperty); }
      set { SetValue(mediumCodeValueProperty, value); }
    }

    /// <summary>
    /// Upper limit applied by CoerceValue to nameID.
    /// </summary>
    public static int NameIdMaxLength
    {
      get { return (11); }
    }

    /// <summary>
    /// Identifies the operatingPressureValue dependency property.
    /// </summary>
    public static DependencyProperty operatingPressureValueProperty = DependencyProperty.Register("operatingPressureValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the operation pressure of this passage in barA.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double operatingPressureValue
    {
      get { return (double)GetValue(operatingPressureValueProperty); }
      set { SetValue(operatingPressureValueProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoFluidValue dependency property.
    /// </summary>
    public static DependencyProperty rhoFluidValueProperty = DependencyProperty.Register("rhoFluidValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the density of the liquid phase of this passage in kg/m³ at this.operatingTemperatureValue and this.operatingPressureValue.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double rhoFluidValue
    {
      get { return (double)GetValue(rhoFluidValueProperty); }
      set { SetValue(rhoFluidValueProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoMixedValue dependency property.
    /// </summary>
    public static DependencyProperty rhoMixedValueProperty = DependencyProperty.Register("rhoMixedValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the density of the liquid and gas phase density of this passage in kg/m³ at this.operatingTemperatureValue and this.operatingPressureValue.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double rhoMixedValue
    {
      get { return (double)GetValue(rhoMixedValueProperty); }
      set { SetValue(rhoMixedValueProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoStandardGasValue dependency property.
    /// </summary>
    public static DependencyProperty rhoStandardGasValueProperty = DependencyProperty.Register("rhoStandardGasValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the density of the standard gas of this passage in kg/m³ at 0°C and 1,0133barA.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double rhoStandardGasValue
    {
      get { return (double)GetValue(rhoStandardGasValueProperty); }
      set { SetValue(rhoStandardGasValueProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoContainerValue dependency property.
    /// </summary>
    public static DependencyProperty rhoContainerValueProperty = DependencyProperty.Register("rhoContainerValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the density of the gas phase density at operating condions of this passage in kg/m³ at this.operatingTemperatureValue and this.operatingPressureValue.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double rhoContainerValue
    {
      get { return (double)GetValue(rhoContainerValueProperty); }
      set { SetValue(rhoContainerValueProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoMeasuringLineValue dependency property.
    /// </summary>
    public static DependencyProperty rhoMeasuringLineValueProperty = DependencyProperty.Register("rhoMeasuringLineValue", typeof(double), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the density of the gas phase density at operating condions of the measuring line in kg/m³ at this.measuringLineTemperatureValue and this.measuringLinePressureValue.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public double rhoMeasuringLineValue
    {
      get { return (double)GetValue(rhoMeasuringLineValueProperty); }
      set { SetValue(rhoMeasuringLineValueProperty, value); }
    }

    /// <summary>
    /// Identifies the mediumCodeText dependency property.
    /// </summary>
    public static DependencyProperty mediumCodeTextProperty = DependencyProperty.Register("mediumCodeText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the mediumCodeText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string mediumCodeText
    {
      get { return (string)GetValue(mediumCodeTextProperty); }
      set { SetValue(mediumCodeTextProperty, value); }
    }

    /// <summary>
    /// Identifies the operatingPressureText dependency property.
    /// </summary>
    public static DependencyProperty operatingPressureTextProperty = DependencyProperty.Register("operatingPressureText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the operatingPressureText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string operatingPressureText
    {
      get { return (string)GetValue(operatingPressureTextProperty); }
      set { SetValue(operatingPressureTextProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoFluidText dependency property.
    /// </summary>
    public static DependencyProperty rhoFluidTextProperty = DependencyProperty.Register("rhoFluidText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the rhoFluidText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string rhoFluidText
    {
      get { return (string)GetValue(rhoFluidTextProperty); }
      set { SetValue(rhoFluidTextProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoMixedText dependency property.
    /// </summary>
    public static DependencyProperty rhoMixedTextProperty = DependencyProperty.Register("rhoMixedText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the rhoMixedText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string rhoMixedText
    {
      get { return (string)GetValue(rhoMixedTextProperty); }
      set { SetValue(rhoMixedTextProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoStandardGasText dependency property.
    /// </summary>
    public static DependencyProperty rhoStandardGasTextProperty = DependencyProperty.Register("rhoStandardGasText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the rhoStandardGasText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string rhoStandardGasText
    {
      get { return (string)GetValue(rhoStandardGasTextProperty); }
      set { SetValue(rhoStandardGasTextProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoContainerText dependency property.
    /// </summary>
    public static DependencyProperty rhoContainerTextProperty = DependencyProperty.Register("rhoContainerText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the rhoContainerText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string rhoContainerText
    {
      get { return (string)GetValue(rhoContainerTextProperty); }
      set { SetValue(rhoContainerTextProperty, value); }
    }

    /// <summary>
    /// Identifies the rhoMeasuringLineText dependency property.
    /// </summary>
    public static DependencyProperty rhoMeasuringLineTextProperty = DependencyProperty.Register("rhoMeasuringLineText", typeof(string), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the rhoMeasuringLineText of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public string rhoMeasuringLineText
    {
      get { return (string)GetValue(rhoMeasuringLineTextProperty); }
      set { SetValue(rhoMeasuringLineTextProperty, value); }
    }

    /// <summary>
    /// Identifies the isLoadingData dependency property.
    /// </summary>
    public static DependencyProperty isLoadingDataProperty = DependencyProperty.Register("isLoadingData", typeof(bool), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the isLoadingData of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public bool isLoadingData
    {
      get { return (bool)GetValue(isLoadingDataProperty); }
      set { SetValue(isLoadingDataProperty, value); }
    }

    /// <summary>
    /// Identifies the mediumDataList dependency property.
    /// </summary>
    public static DependencyProperty mediumDataListProperty = DependencyProperty.Register("mediumDataList", typeof(IList<CMediumDataRow>), typeof(CMediumDataWindow), new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Gets or sets the mediumDataList of this passage.
    /// Standard-implementation of a CLR property wrapper.
    /// </summary>
    public IList<CMediumDataRow> mediumDataList
    {
      get { return (IList<CMediumDataRow>)GetValue(mediumDataListProperty); }
      set { SetValue(mediumDataListProperty, value); }
    }

    private IApplicationInfo m_applicationInfo;
  }
}
