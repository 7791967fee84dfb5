/*
 * View model for the general settings of a test configuration. Each property reads or writes one
 * field of the wrapped CTestConfiguration, and setters raise PropertyChanged only when the new
 * value differs from the stored one. Two lists of key/label pairs offer the device type and
 * display protocol choices. updateLanguage rebuilds the protocol labels from a resource manager
 * and re-announces the current protocol value, so bindings resolve it against the new list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using System.Collections.ObjectModel;


namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
    {
    class CDesignAutoTestData : INotifyPropertyChanged
        {
        #region Variables

        /// <summary>
        /// Not null-checked by the constructor. Every property dereferences it, and edits made here
        /// change this configuration object directly.
        /// </summary>
        private CTestConfiguration m_testConfiguration;

        #endregion //Variables



        #region Properties

        #region deviceTypeCollection Property
        /// <summary>
        /// Returns the list built at construction. Unlike protocolTypeCollection, its labels are
        /// not rebuilt by updateLanguage.
        /// </summary>
        public IList<KeyValuePair<string, string>> deviceTypeCollection
            {
            get
                {
                return this.m_deviceTypeCollection;
                }
            }
        #endregion //deviceTypeCollection Property

        #region dataLoggerId Property
        public int dataLoggerId
            {
            get
                {
                return this.m_testConfiguration.dataLoggerId;
                }
            set
                {
                // The equality check stops repeated writes of the same id from raising
                // PropertyChanged.
                if (value != this.m_testConfiguration.dataLoggerId)
                    {
                    this.m_testConfiguration.dataLoggerId = value;
                    OnPropertyChanged("dataLoggerId");
                    }
                }
            }
        #endregion //dataLoggerId Property

        #region description Property
        public string description
            {
            get
                {
                return this.m_testConfiguration.description;
                }
            set
                {
                if (value != this.m_testConfiguration.description)
                    {
                    this.m_testConfiguration.description = value;
                    OnPropertyChanged("description");
                    }
                }
            }
        #endregion //description Property

        #region deviceType Property
        /// <summary>
        /// Stored in the configuration's Device field. String != compares by value, so writing the
        /// same text again does not notify.
        /// </summary>
        public string deviceType
            {
            get
                {
                return this.m_testConfiguration.Device;
                }
            set
                {
                if (value != this.m_testConfiguration.Device)
                    {
                    this.m_testConfiguration.Device = value;
                    OnPropertyChanged("deviceType");
                    }
                }
            }
        #endregion //deviceType Property

        #region displayAddresses Property
        /// <summary>
        /// The name passed to OnPropertyChanged must match this property's own name, not the
        /// configuration field DisplayAdresses, or bound views will not refresh.
        /// </summary>
        public string displayAddresses
            {
            get
                {
                return this.m_testConfiguration.DisplayAdresses;
                }
            set
                {
                if (this.m_testConfiguration.DisplayAdresses != value)
                    {
                    this.m_testConfiguration.DisplayAdresses = value;
                    OnPropertyChanged("displayAddresses");
                    }
                }
            }
        #endregion //displayAddresses Property

        #region displayDataProtocolType Property
        /// <summary>
        /// Backed by HowToCheckDisplay. updateLanguage reads this value before it replaces the
        /// protocol list and writes it back afterwards.
        /// </summary>
        public string displayDataProtocolType
            {
            get
                {
                return this.m_testConfiguration.HowToCheckDisplay;
                }
            set
                {
                if (value != this.m_testConfiguration.HowToCheckDisplay)
                    {
                    this.m_testConfiguration.HowToCheckDisplay = value;
                    OnPropertyChanged("displayDataProtocolType");
                    }
                }
            }
        #endregion //displayDataProtocolType Property

        #region mailAddresses Property
        /// <summary>
        /// Stored as given, with no splitting or trimming, unlike mantisEntries and requirements.
        /// </summary>
        public string mailAddresses
            {
            get
                {
                return this.m_testConfiguration.mailAdresses;
                }
            set
                {
                if (value != this.m_testConfiguration.mailAdresses)
                    {
                    this.m_testConfiguration.mailAdresses = value;
                    OnPropertyChanged("mailAddresses");
                    }
                }
            }
        #endregion //mailAddresses Property

        #region mantisEntries Property
        /// <summary>
        /// The getter joins the stored entries with semicolons. The setter removes every space,
        /// then splits on semicolons, commas and colons, dropping empty pieces. For example, "12,
        /// 34:;56" becomes 12, 34 and 56, which reads back as "12;34;56". A null value throws in
        /// Replace.
        /// </summary>
        public string mantisEntries
            {
            get
                {
                return string.Join(";", this.m_testConfiguration.mantisEntries);
                }
            set
                {
                string[] l_mantisEntries = value.Replace(" ", string.Empty).Split(new char[] { ';', ',', ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (this.m_testConfiguration.mantisEntries != l_mantisEntries)
                    {
                    this.m_testConfiguration.mantisEntries = l_mantisEntries;
                    OnPropertyChanged("mantisEntries");
                    }
                }
            }
        #endregion //mantisEntries Property

        #region protocolTypeCollection Property
        public IList<KeyValuePair<string, string>> protocolTypeCollection
            {
            get
                {
                return this.m_protocolTypeCollection;
                }
            }
        #endregion //protocolTypeCollection Property

        #region requirements Property
        /// <summary>
        /// Parsed the same way as mantisEntries, so separators typed as commas or colons come back
        /// as semicolons.
        /// </summary>
        public string requirements
            {
            get
                {
                return string.Join(";", this.m_testConfiguration.requirements);
                }
            set
                {
                string[] l_requirements = value.Replace(" ", string.Empty).Split(new char[] { ';', ',', ':' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (this.m_testConfiguration.requirements != l_requirements)
                    {
                    this.m_testConfiguration.requirements = l_requirements;
                    OnPropertyChanged("requirements");
                    }
                }
            }
        #endregion //requirements Property

        #region testName Property
        /// <summary>
        /// The name is the file name of filePathName without its extension. Setting it keeps the
        /// directory and forces an .xml extension: with filePathName "tests\old.txt", setting "new"
        /// stores "tests\new.xml".
        /// </summary>
        public string testName
            {
            get
                {
                return Path.GetFileNameWithoutExtension(this.m_testConfiguration.filePathName);
                }
            set
                {
                if (value != Path.GetFileNameWithoutExtension(this.m_testConfiguration.filePathName))
                    {
                    // An empty or null path gives a bare file name. Path.GetDirectoryName returns
                    // an empty string for a path without a folder, so Path.Combine again yields
                    // just the file name.
                    this.m_testConfiguration.filePathName = string.IsNullOrEmpty(this.m_testConfiguration.filePathName) ? value + ".xml" : Path.Combine(Path.GetDirectoryName(this.m_testConfiguration.filePathName), value + ".xml");
                    OnPropertyChanged("testName");
                    }
                }
            }
        #endregion //testName Property

        #region saveDataLoggerData Property
        public bool saveDataLoggerData
            {
            get
                {
                return this.m_testConfiguration.saveDataLoggerData;
                }
            set
                {
                if (value != this.m_testConfiguration.saveDataLoggerData)
                    {
                    this.m_testConfiguration.saveDataLoggerData = value;
                    OnPropertyChanged("saveDataLoggerData");
                    }
                }
            }
        #endregion //saveDataLoggerData Property

        #region saveParamsToDocu Property
        /// <summary>
        /// Maps to DocumentateParamLists on the configuration.
        /// </summary>
        public bool saveParamsToDocu
            {
            get
                {
                return this.m_testConfiguration.DocumentateParamLists;
                }
            set
                {
                if (value != this.m_testConfiguration.DocumentateParamLists)
                    {
                    this.m_testConfiguration.DocumentateParamLists = value;
                    OnPropertyChanged("saveParamsToDocu");
                    }
                }
            }
        #endregion //saveParamsToDocu Property

        #region stopIfFailed Property
        /// <summary>
        /// Like every other flag here, it is written and announced only when the value actually
        /// changes.
        /// </summary>
        public bool stopIfFailed
            {
            get
                {
                return this.m_testConfiguration.stopIfFailed;
                }
            set
                {
                if (value != this.m_testConfiguration.stopIfFailed)
                    {
                    this.m_testConfiguration.stopIfFailed = value;
                    OnPropertyChanged("stopIfFailed");
                    }
                }
            }
        #endregion //stopIfFailed Property

        #region m_deviceTypeCollection Variable
        /// <summary>
        /// Initial device choices, with an empty key as the first entry. The list is an
        /// ObservableCollection exposed as IList.
        /// </summary>
        private IList<KeyValuePair<string, string>> m_deviceTypeCollection = new ObservableCollection<KeyValuePair<string, string>> {	new KeyValuePair<string, string>(string.Empty, "Keine Auswahl"),
																						                                                                    new KeyValuePair<string, string>( "3730", "Stellungsregler 373x-x" ),
																						                                                                    new KeyValuePair<string, string>( "FlexPos", "Stellungsregler FlexPos"),
																						                                                                    new KeyValuePair<string, string>( "Media7", "Messumformer Media 7"),
                                                                                                                                                             };

        /// <summary>
        /// The keys here (empty, SPI, SSP) match those updateLanguage uses, so a stored protocol
        /// value still finds its entry when the labels are replaced.
        /// </summary>
        private IList<KeyValuePair<string, string>> m_protocolTypeCollection = new ObservableCollection<KeyValuePair<string, string>> {	new KeyValuePair<string, string>(string.Empty, "Kein DisplayCheck"),
																						                                          new KeyValuePair<string, string>( "SPI", "SPI-Protokoll" ),
																						                                          new KeyValuePair<string, string>( "SSP", "SSP-Protokoll") };
        #endregion //m_deviceTypeCollection Variable

        #endregion //Properties



        /// <summary>
        /// There is no null check; a null configuration makes every property throw on first access.
        /// </summary>
        public CDesignAutoTestData(CTestConfiguration a_testConfiguration)
            {
            m_testConfiguration = a_testConfiguration;
            }



        /// <summary>
        /// The order matters. The configuration gets the resource manager first, then the current
        /// protocol value is saved, the list is replaced and announced, and the saved value is
        /// written back. Because that value is unchanged, the setter stays silent, so the explicit
        /// notification afterwards is what makes bound controls find the value in the new list.
        /// </summary>
        public void updateLanguage(CWPFLanguageResourceManager a_rm)
            {
            this.m_testConfiguration.SetLanguageResourceManager(a_rm);

            // save current values from protocolCollection before refreshing it
            string protocoll = this.displayDataProtocolType;
            
            // Builds a new collection rather than editing the labels in place. The getter then
            // returns a different object, which is why protocolTypeCollection must be announced.
            this.m_protocolTypeCollection = new ObservableCollection<KeyValuePair<string, string>>
                {
                new KeyValuePair<string, string>(string.Empty, a_rm.getString("strProtocolTypeCollectionNoDisplayCheck")),
                new KeyValuePair<string, string>("SPI", a_rm.getString("strProtocolTypeCollectionSPI-protocole")),
                new KeyValuePair<string, string>("SSP", a_rm.getString("strProtocolTypeCollectionSSP-protocole"))
                };
            OnPropertyChanged("protocolTypeCollection");

            // re-set values to the new collection
            this.displayDataProtocolType = protocoll;
            OnPropertyChanged("displayDataProtocolType");
            }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="strPropertyName"></param>
        protected void OnPropertyChanged(string strPropertyName)
            {
            // Raises nothing when no handler is attached. The property name is passed through
            // unchecked, so a misspelled name updates no binding.
            if (this.PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
                }
            }

        #endregion
        }
    }
