/*
 * Shows and edits one tank geometry row of a data table in a window that binds to its own
 * properties. reloadData fills the label list from the Kennzeichen column and selects the first
 * entry. The selection handler then loads that row through loadDataRow and derives the tank type
 * text from the angle. The open button swaps in the Tank table of a chosen XML file and reloads.
 * saveDataRow appends the current values to a given table, asking first before it replaces a row
 * with the same name ID. Loading needs a table and isLoadingData set to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System.Globalization;

namespace IXRIRIO.Trovis500x_TV4
{
    // ==========================================================
    // CTankDataWindow
    // ==========================================================
    /// <summary>
    /// The tank data window is used to view and edit the data of a tank geometry. This class implements
    /// all related logic required for this process including validation and saving.
    /// </summary>
    public partial class CTankDataWindow : Window, INotifyPropertyChanged
    {
        // ==========================================================
        // members
        private IApplicationInfo        m_applicationInfo;
        /// <summary>
        /// Backing field for databaseName, which is a plain property rather than a dependency
        /// property, so its setter raises PropertyChanged itself.
        /// </summary>
        private string                  m_databaseName;


        // ==========================================================
        // dependency properties
        public static DependencyProperty nameIDProperty = DependencyProperty.Register("nameID", typeof(string), typeof(CTankDataWindow), new PropertyMetadata(string.Empty, null, new CoerceValueCallback(CoerceValue)));
        /// <summary>
        /// The geometry values below are kept as the raw strings read from the table, so they are
        /// written back unchanged by saveDataRow; only bottom is held as a number.
        /// </summary>
        public static DependencyProperty displayNameProperty = DependencyProperty.Register("displayName", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty diameterProperty = DependencyProperty.Register("diameter", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public static DependencyProperty lengthProperty = DependencyProperty.Register("length", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public static DependencyProperty angleProperty = DependencyProperty.Register("angle", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        /// <summary>
        /// Parsed with int.Parse from the Bodenform column and stored back with ToString.
        /// </summary>
        public static DependencyProperty bottomProperty = DependencyProperty.Register("bottom", typeof(int), typeof(CTankDataWindow), new FrameworkPropertyMetadata(0));
        public static DependencyProperty bottomRadiusProperty = DependencyProperty.Register("bottomRadius", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public static DependencyProperty cornerRadiusProperty = DependencyProperty.Register("cornerRadius", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        public static DependencyProperty fillingLevelProperty = DependencyProperty.Register("fillingLevel", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata("0.0"));
        /// <summary>
        /// The ObservableCollection created here is the single default instance for every window
        /// that does not assign labelItems; reloadData clears and refills it in place.
        /// </summary>
        public static DependencyProperty labelItemsProperty = DependencyProperty.Register("labelItems", typeof(IList<string>), typeof(CTankDataWindow), new FrameworkPropertyMetadata(new ObservableCollection<string>()));
        /// <summary>
        /// Defaults to false, and reloadData returns at once while it is false, so a caller must
        /// set it to true for the label list and fields to be filled.
        /// </summary>
        public static DependencyProperty isLoadingDataProperty = DependencyProperty.Register("isLoadingData", typeof(bool), typeof(CTankDataWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// Set only by the selection handler, from the rounded angle of the loaded row.
        /// </summary>
        public static DependencyProperty TankTypProperty = DependencyProperty.Register("TankTyp", typeof(string), typeof(CTankDataWindow), new FrameworkPropertyMetadata());


        // ==========================================================
        // properties
        public CTurboDataTable dataTable { get; set; }
        /// <summary>
        /// Upper bound used by CoerceValue for nameID; loadDataRow uses the same count of 15 for
        /// the display name.
        /// </summary>
        public static int NameIdMaxLength { get { return 15; } }

        /// <summary>
        /// Raises PropertyChanged only when the name actually changes, so assigning the same file
        /// name twice notifies once.
        /// </summary>
        public string databaseName
        {
            get { return m_databaseName; }
            set
            {
                if (m_databaseName != value)
                {
                    m_databaseName = value;
                    raisePropertyChangedEvent("databaseName");
                }
            }
        }

        public string nameID
        {
            get { return (string)GetValue(nameIDProperty); }
            set { SetValue(nameIDProperty, value); }
        }

        public string displayName
        {
            get { return (string)GetValue(displayNameProperty); }
            set { SetValue(displayNameProperty, value); }
        }

        public string diameter
        {
            get { return (string)GetValue(diameterProperty); }
            set { SetValue(diameterProperty, value); }
        }

        public string length
        {
            get { return (string)GetValue(lengthProperty); }
            set { SetValue(lengthProperty, value); }
        }

        public string angle
        {
            get { return (string)GetValue(angleProperty); }
            set { SetValue(angleProperty, value); }
        }

        public int bottom
        {
            get { return (int)GetValue(bottomProperty); }
            set { SetValue(bottomProperty, value); }
        }

        public string bottomRadius
        {
            get { return (string)GetValue(bottomRadiusProperty); }
            set { SetValue(bottomRadiusProperty, value); }
        }

        public string cornerRadius
        {
            get { return (string)GetValue(cornerRadiusProperty); }
            set { SetValue(cornerRadiusProperty, value); }
        }

        public string fillingLevel
        {
            get { return (string)GetValue(fillingLevelProperty); }
            set { SetValue(fillingLevelProperty, value); }
        }

        public IList<string> labelItems
        {
            get { return (IList<string>)GetValue(labelItemsProperty); }
            set { SetValue(labelItemsProperty, value); }
        }

        public bool isLoadingData
        {
            get { return (bool)GetValue(isLoadingDataProperty); }
            set { SetValue(isLoadingDataProperty, value); }
        }

        public string TankTyp
        {
            get { return (string)GetValue(TankTypProperty); }
            set { SetValue(TankTypProperty, value); }
        }

        // ==========================================================
        // event for properties changed
        /// <summary>
        /// A simple event which is fired whenever the value of a property changes at any time. This allows the
        /// class clients to react on changes of the object after instantiation even if it has been already
        /// modified by the user.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        // ==========================================================
        // raisePropertyChangedEvent
        protected void raisePropertyChangedEvent(String a_strPropertyName)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strPropertyName));
        }

        // ==========================================================
        // constructor
        /// <summary>
        /// The constructor only initializes basic parts like the window style, application icon, etc. It also
        /// translates all user interface element based on the language used by the application.
        /// </summary>
        /// <param name="a_applicationInfo">Information about the application for which this object is instantiated.
        /// Used for example to determine the title of application-modal message boxes.</param>
        public CTankDataWindow(IApplicationInfo a_applicationInfo)
        {
            InitializeComponent();
            // Reuses the main window's icon, so an application main window must exist when this
            // window is built.
            this.Icon = Application.Current.MainWindow.Icon;
            // Translation runs right after InitializeComponent so that the controls it changes
            // already exist.
            CStaticLanguage.rm.translateControl(this);

            // the this reference refers to the window itself which needs to serve as source for the properties
            this.DataContext = this;

            // Kept for reading the database path, showing message boxes and taking their title.
            m_applicationInfo = a_applicationInfo;
        }

        // ==========================================================
        // prevent the NameID from exceeding the max length
        private static object CoerceValue(DependencyObject a_dependencyObject, object a_baseValue)
        {
            // Example: a 17-character value comes back as its first 15 characters; values of up to
            // 15 characters pass through unchanged.
            string strValue = (String)a_baseValue;
            if (strValue.Length <= CTankDataWindow.NameIdMaxLength)
            {
                return strValue;
            }
            else
            {
                return strValue.Substring(0, CTankDataWindow.NameIdMaxLength);
            }
        }       

        // ==========================================================
        // ComboBox_SelectionChanged
        private void ComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            // avoid redundant actions triggered via the default selection in the list
            if (m_ctrlLabelComboBox.Items.Count > 0)
            {
                // if the combobox is unselected
                if (m_ctrlLabelComboBox.SelectedIndex < 0)
                {
                    // Forcing the first entry keeps a cleared selection from passing -1 to
                    // loadDataRow as a row index.
                    m_ctrlLabelComboBox.SelectedIndex = 0;
                }

                // load data
                loadDataRow(m_ctrlLabelComboBox.SelectedIndex);

                // The angle text may use a comma as decimal separator, so it is turned into a dot
                // and parsed with the invariant culture, then rounded. Example: "89,6" becomes
                // 89.6 and rounds to 90, a vertical tank. Math.Round on a decimal rounds halves to
                // even, so "0.5" gives 0.
                int iTouAngle = (int)Math.Round(Convert.ToDecimal(angle.Replace(',', '.'), CultureInfo.InvariantCulture));
                switch (iTouAngle)
                {
                    // Only the exact rounded values -1, 0 and 90 pick a specific type text.
                    case -1:
                        TankTyp = CStaticLanguage.rm.getString("strBallTank");
                        break;
                    case 0:
                        TankTyp = CStaticLanguage.rm.getString("strHorizontalTank");
                        break;
                    case 90:
                        TankTyp = CStaticLanguage.rm.getString("strVerticalTank");
                        break;
                     // Every other rounded angle, for example 45, gets the default tank text.
                     default:
                        TankTyp = CStaticLanguage.rm.getString("strDefaultTank");
                        break;
                }
            }
        }



        // ==========================================================
        // OpenDatabaseButton_Click
        /// <summary>
        /// Callback method of the open database button. This method shows a file open dialog which allows to change
        /// the source database.
        /// </summary>
        /// <param name="a_sender">Reference to the control which sends the event.</param>
        /// <param name="a_routedEventArgs">Information about the routed event.</param>
        private void OpenDatabaseButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // The setting holds a full file path, because the dialog below stores FileName in it,
            // not a directory.
            string strMarableDatabaseFilePath = CAction.settings["LastSavedDirectoryPath"].ToString();
            // Falls back first to the database path for "5006", then to the one for "5007",
            // whenever the stored path does not name an existing file.
            if(!File.Exists(strMarableDatabaseFilePath))
            {
                // get the currently used database path
                strMarableDatabaseFilePath = CAction.getCurrentlyUsedDatabaseFilePath(m_applicationInfo, "5006");                
            }
            if (!File.Exists(strMarableDatabaseFilePath))
            {
                strMarableDatabaseFilePath = CAction.getCurrentlyUsedDatabaseFilePath(m_applicationInfo, "5007");
            }
            // The dialog opens in the folder of the chosen path and lists only .xml files.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Path.GetDirectoryName(strMarableDatabaseFilePath),
                Filter = CStaticLanguage.rm.getString("ContainerDatabase") + "|*.xml"
            };

            // ShowDialog returns a nullable bool; only an explicit true means a file was picked.
            bool? bFileSelected = openFileDialog.ShowDialog();
            if (bFileSelected == true)
            {
                (CAction.settings)["LastSavedDirectoryPath"] = openFileDialog.FileName;
                (CAction.settings).Save();

                // Reads the Tank table from the picked file; a null result leaves the current
                // table and name untouched after the error box.
                CTurboDataTable sourceTable = CAction.getTurboDataTable(m_applicationInfo, "Tank", openFileDialog.FileName);
                if (sourceTable == null)
                {
                    ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(CStaticLanguage.rm.getString("strDBnoData"),
                        m_applicationInfo.applicationTitle,
                        ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Error);
                    return;
                }
                // The table is assigned before reloadData runs, because reloadData reads
                // dataTable; databaseName then notifies bindings of the new file name.
                dataTable = sourceTable;
                databaseName = Path.GetFileName(openFileDialog.FileName);
                reloadData();
            }
        }

        // ==========================================================
        // Window_Loaded
        /// <summary>
        /// Callback method for the window loaded event. This method triggers the data to be loaded.
        /// </summary>
        /// <param name="a_sender">Reference to the control which sends the event.</param>
        /// <param name="a_routedEventArgs">Information about the routed event.</param>
        private void Window_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Does nothing until a table is set and isLoadingData is true, because reloadData
            // checks both.
            reloadData();
        }

        // ==========================================================
        // loadDataRow
        /// <summary>
        /// load the data from the selected row.
        /// </summary>
        private void loadDataRow(int a_nRowIndex)
        {
            // Skips loading only when the row count is smaller than the index; the fields then
            // keep their previous values.
            if (dataTable.getRowCount() < a_nRowIndex)
            {
                return;
            }
            try
            {
                // Each value is found by its column name, so the column order in the table does
                // not matter.
                string[] row = dataTable.getRow(a_nRowIndex);
                nameID = row[dataTable.indexOfColumn("Kennzeichen")];                
                displayName = row[dataTable.indexOfColumn("Media")];
                // Long display names are cut to their first 15 characters, the same limit the
                // nameID coercion applies.
                if (displayName.Length > 15)
                {
                    displayName = displayName.Substring(0, 15);
                }
                diameter = row[dataTable.indexOfColumn("Durchmesser")];
                length = row[dataTable.indexOfColumn("Laenge")];
                angle = row[dataTable.indexOfColumn("Winkel")];
                // A non-numeric Bodenform raises FormatException, which is shown in a message box;
                // fields assigned before the failing one keep their new values.
                bottom = int.Parse(row[dataTable.indexOfColumn("Bodenform")]);
                bottomRadius = row[dataTable.indexOfColumn("Radius_R")];
                cornerRadius = row[dataTable.indexOfColumn("Radius_rho")];
                fillingLevel = row[dataTable.indexOfColumn("Zul_Fuellgrad(%)")];
            }
            catch (IOException ioException)
            {
                ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ioException.Message, m_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error);
            }
            catch (FormatException formatException)
            {
                ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(formatException.Message, m_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error);
            }
        }


        // ==========================================================
        // reloadData
        /// <summary>
        /// load the data from the tank data table.
        /// </summary>
        private void reloadData()
        {
            // With no table there is nothing to list, so the label list stays as it was.
            if (dataTable == null)
            {
                return;
            }
            if (isLoadingData == false)
            {
                return;
            }
            // The list is refilled in row order, so position i holds the label of row i and the
            // selected index can be passed on as a row index. If a row throws IOException, it is
            // skipped and later labels move up one place.
            labelItems.Clear();
            for (int i = 0; i < dataTable.getRowCount(); i++)
            {
                try
                {
                    string[] row = dataTable.getRow(i);
                    labelItems.Add(row[dataTable.indexOfColumn("Kennzeichen")]);
                }
                catch (IOException ioException)
                {
                    ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(ioException.Message, m_applicationInfo.applicationTitle,
                        ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Error);
                }
            }
            // Selecting the first label lets the selection handler load its row and set the tank
            // type.
            m_ctrlLabelComboBox.SelectedIndex = 0;
        }

        // ==========================================================
        // saveDataRow
        public bool saveDataRow(CTurboDataTable a_table)
        {
            // check if there all required columns exists in the data table.
            // if not, create the column
            if (!a_table.containsColumn("Kennzeichen")) a_table.addColumn("Kennzeichen");
            // Missing columns are added first so that setItem, which addresses columns by name,
            // finds every column below.
            if (!a_table.containsColumn("Media")) a_table.addColumn("Media");
            if (!a_table.containsColumn("Durchmesser")) a_table.addColumn("Durchmesser");
            if (!a_table.containsColumn("Laenge")) a_table.addColumn("Laenge");
            if (!a_table.containsColumn("Winkel")) a_table.addColumn("Winkel");
            if (!a_table.containsColumn("Bodenform")) a_table.addColumn("Bodenform");
            if (!a_table.containsColumn("Radius_R")) a_table.addColumn("Radius_R");
            if (!a_table.containsColumn("Radius_rho")) a_table.addColumn("Radius_rho");
            if (!a_table.containsColumn("Zul_Fuellgrad(%)")) a_table.addColumn("Zul_Fuellgrad(%)");

            // Stays true unless the user refuses to overwrite an existing entry.
            bool bOk = true;
            // if the table is already contai one row and it has the LabelName,
            // despose that row.
            int existingNameId = a_table.findRowIndex(a_table.indexOfColumn("Kennzeichen"), nameID);
            // findRowIndex gives a non-negative index when a row in the Kennzeichen column already
            // holds the current nameID.
            if (existingNameId >= 0)
            {
                string strOverwriteFormat = CStaticLanguage.rm.getString("strDataOverwrite");
                // The $DBITEMNAME$ placeholder in the localized text is replaced with the name ID.
                string overwriteMessage = strOverwriteFormat.Replace("$DBITEMNAME$", nameID);
                if (((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider")).Show(overwriteMessage,
                    m_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.YesNo,
                    ProviderMessageBoxIcon.Error) == ProviderMessageBoxResultEx.Yes)
                {
                    // The old row is deleted and a new one appended below, so a replaced entry
                    // moves to the end of the table instead of staying in place.
                    a_table.deleteRow(existingNameId);
                }
                else
                {
                    // Answering No leaves the table unchanged and makes the method return false.
                    bOk = false;
                }
            }
            if (bOk)
            {
                // The new row is the last one, so getRowCount() - 1 is its index; for example,
                // after the append makes 3 rows, the values go into row 2.
                a_table.addRow();
                a_table.setItem("Kennzeichen", a_table.getRowCount() - 1, nameID);
                a_table.setItem("Media", a_table.getRowCount() - 1, displayName);
                a_table.setItem("Durchmesser", a_table.getRowCount() - 1, diameter);
                a_table.setItem("Laenge", a_table.getRowCount() - 1, length);
                a_table.setItem("Winkel", a_table.getRowCount() - 1, angle);
                a_table.setItem("Bodenform", a_table.getRowCount() - 1, bottom.ToString());
                a_table.setItem("Radius_R", a_table.getRowCount() - 1, bottomRadius);
                a_table.setItem("Radius_rho", a_table.getRowCount() - 1, cornerRadius);
                a_table.setItem("Zul_Fuellgrad(%)", a_table.getRowCount() - 1, fillingLevel);
            }
            // True when the row was written, false when the user declined to overwrite.
            return bOk;
        }
    }
}
