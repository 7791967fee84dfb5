/*
 * Runs a batch of XML-described function tests and reports on the results. generateTreeView
 * expands the chosen files into a tree of CFunctionTestXML nodes, recursing into control files,
 * and also builds a flat, depth-first list of runnable test files. loadDataToCFunctionTestXMLs
 * attaches a loaded CTestConfiguration to each of those files, and setTestLogPath picks the folder
 * that logs, attachments and documentation are written to. MultipleFunctionTestsControlUnitInvoked
 * walks the list, starting one CFunctionTest at a time and then returning, so the file index and
 * row counters held in fields carry a run across repeated entries. Failures go into
 * per-control-file run logs, a master log and deduplicated e-mail reports, which are saved or sent
 * once the list is exhausted, while nodes pass status and duration up to their parents.
 */
using System;
using IXRIRIO.TrovisView4Logic;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using IXRIRIO.Common;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System.ComponentModel;
using System.IO;
using IXRIRIO.View4.AutoTestAddOn.TestDocumentation;

namespace IXRIRIO.View4.AutoTestAddOn.Funktionstest
{
   #region CFunctionTestControlUnit

   /// <summary>
   /// Serves as the ITestEnvironmentProvider for code given this object by forwarding
   /// appRemoteControl and database to the provider passed to the constructor.
   /// </summary>
   public class CFunctionTestControlUnit : INotifyPropertyChanged, ITestEnvironmentProvider
   {
      /// <summary>
      /// Raised from the isTestingActive setter only when the value actually changes.
      /// </summary>
      public event EventHandler IsTestingActiveChanged;

      public event PropertyChangedEventHandler PropertyChanged;

      public bool saveDataLoggerAsXML { get; set; }
      public bool TestStartedByContextMenu { get; set; }

      internal bool areFunctionTestsStartedByBatchFile { get; set; }

      internal bool shouldTestDocuBeCreated { get; set; }


      /// <summary>
      /// Ratio of rows done to total rows, recomputed on every pass of the run loop; the setter
      /// raises PropertyChanged only when the value differs.
      /// </summary>
      public double progress
		{
			get
         {
				return m_fProgress;
         }
			private set
			{
            if ( value != m_fProgress )
            {
               m_fProgress = value;

               if ( PropertyChanged != null )
               {
                  PropertyChanged( this, new PropertyChangedEventArgs( "progress" ) );
               }
            }
			}
		}

      /// <summary>
      /// Both properties read through to the wrapped provider on every access and keep no copy.
      /// </summary>
      public IApplicationRemoteControl appRemoteControl { get { return m_TestEnvironmentProvider.appRemoteControl; } }
      public IBaseDatabase database { get { return m_TestEnvironmentProvider.database; } }

      internal bool isAborted { get; set; }

      internal bool isTestingActive
      {
         get { return m_bIsTestingActive; }
         set
         {
            if ( m_bIsTestingActive != value )
            {
               m_bIsTestingActive = value;
               if ( IsTestingActiveChanged != null ) IsTestingActiveChanged( this, EventArgs.Empty );
            }
         }
      }

      /// <summary>
      /// Reassigned to the TestData of each file as the run loop reaches it, so it always refers to
      /// the file currently being run or reported.
      /// </summary>
      public CTestConfiguration TestConfiguration { get; set; }

      #region CFunctionTestControlUnit members

      /// <summary>
      /// The logs and e-mail reports are filled during a run and are replaced with empty instances
      /// by initMember.
      /// </summary>
      private CMasterLog m_masterLog = new CMasterLog();
      private List<CTestRunLogFile> m_testRunLogs = new List<CTestRunLogFile>();
      private List<CEmailReports> m_listOfEmailsToSend = new List<CEmailReports>();

      private ITestEnvironmentProvider m_TestEnvironmentProvider;
      private bool m_bIsTestingActive;
      /// <summary>
      /// Index in m_XMLTestFiles of the next file to run; it is incremented before the loop returns
      /// after starting a test, so on re-entry index - 1 is the test that just ran.
      /// </summary>
      private int m_nTestFileIndex;

      /// <summary>
      /// Flat list of runnable (non-control) test files in the order generateChildrenList visits
      /// them; this is the order tests run in.
      /// </summary>
      private IList<CFunctionTestXML> m_XMLTestFiles = new List<CFunctionTestXML>();
      /// <summary>
      /// Nodes keyed by their tree id, used by startFunctionTestsByID to find the files to run.
      /// </summary>
      internal Dictionary<string, CFunctionTestXML> m_functiontestDictionary = new Dictionary<string, CFunctionTestXML>();
      internal CFunctionTest m_currentFunctionTest;
      /// <summary>
      /// fullName of the parent of the file being run; it keys the run logs and selects the
      /// attachment file name for e-mail reports.
      /// </summary>
      private string m_currentTestControl;
      private CFunctionTestXML m_XMLTreeRootNode;

      private List<CFailedDisplayObject> m_FailedDisplayList = new List<CFailedDisplayObject>();

      /// <summary>
      /// Row counts drive progress: total is the sum over all files, actualDoing is the count for
      /// the file just started, and alreadyDone accumulates the count of each started file when the
      /// loop re-enters.
      /// </summary>
      private double m_nTotalRowCount;
      private double m_nAlreadyDoneRowCount;
      private double m_nRowCountActualDoing;

      private double m_fProgress;

      private string m_LogfilePath;

		public string DirectoryPath
      {
			get { return m_LogfilePath; }
			private set { m_LogfilePath = value; }
		}

      /// <summary>
      /// Failure screen waiting to be attached to the next e-mail report;
      /// addEmailtoListOfEmailsToSend moves it to m_FailedDisplayList and clears it.
      /// </summary>
      private CFailedDisplayObject m_FailureScreen;

      private const int m_TestControlToDoc = 0;

      internal CWPFLanguageResourceManager RM;

      #endregion

      public CFunctionTestXML rootFunctionTest { get { return m_XMLTreeRootNode; } }

      internal CFunctionTestControlUnit( ITestEnvironmentProvider a_TestEnvironmentProvider )
		{
			m_TestEnvironmentProvider = a_TestEnvironmentProvider;
		}

      /// <summary>
      /// Reads rootFunctionTest, so generateTreeView must run first; the chosen folder also
      /// determines where addFailureScreen and the e-mail reports put their files.
      /// </summary>
      internal void setTestLogPath()
		{
         string testLogPath = "";
         string testLoggingName = "";
         DateTime now = DateTime.Now;
         string currentyear = Convert.ToString( now.Year );
         string currentmonth = Convert.ToString( now.Month );
         string currentday = Convert.ToString( now.Day );
         string currenthour = Convert.ToString( now.Hour );
         string currentminute = Convert.ToString( now.Minute );
         string currentsecond = Convert.ToString( now.Second );

         
         // Pads single-digit parts so the folder name has a fixed width, e.g. a month of 3 becomes
         // "03" and a second of 7 becomes "07".
         if ( now.Month < 10 )
         {
            currentmonth = "0" + Convert.ToString( now.Month );
         }
         if ( now.Day < 10 )
         {
            currentday = "0" + Convert.ToString( now.Day );
         }
         if ( now.Hour < 10 )
         {
            currenthour = "0" + Convert.ToString( now.Hour );
         }
         if ( now.Minute < 10 )
         {
            currentminute = "0" + Convert.ToString( now.Minute );
         }
         if ( now.Second < 10 )
         {
            currentsecond = "0" + Convert.ToString( now.Second );
         }

         // With exactly one selected file, its name is used: "C:\Tests\Engine.xml" splits into C:,
         // Tests, Engine and xml, so the second-to-last part "Engine" gives
         // Documents\TestLogs\Engine.
         if (rootFunctionTest.Children.Count == 1)
         {
            string[] file = rootFunctionTest.Children[0].fullName.Split( new string[] { ".", @"\" }, StringSplitOptions.None);
            testLoggingName = file[file.Count() - 2];
            testLogPath = Path.Combine(Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ), "TestLogs", testLoggingName );
         }
         

         //Pfad für den Testlog erzeugen, falls noch nicht vorhanden. Sonst einen Ordner mit Zeitstempel verwenden.
         if ( testLogPath != "" && !Directory.Exists( testLogPath ) )
         {
            Directory.CreateDirectory( testLogPath );
            DirectoryPath = testLogPath;
         }
         else
         {
            // Also reached when the named folder already exists, so a repeated run of the same
            // file gets a new timestamped folder and does not write into the old one.
            testLogPath = Path.Combine( Environment.GetFolderPath
                          ( Environment.SpecialFolder.MyDocuments ), "TestLogs", "_" + currentyear + "_" + currentmonth + "_" + currentday +
                            "_" + currenthour + "_" + currentminute + "_" + currentsecond );
            Directory.CreateDirectory( testLogPath );
            DirectoryPath = testLogPath;
         }
      }
                  
      /// <summary>
      /// Throws KeyNotFoundException if an id is not in m_functiontestDictionary; the row counters
      /// are not reset here, unlike in loadThisFunctionTests.
      /// </summary>
      internal void startFunctionTestsByID( List<string> a_TestIDs )
      {
         m_nTestFileIndex = 0;
         m_XMLTestFiles = new List<CFunctionTestXML>();
         foreach ( string testID in a_TestIDs )
         {
            // Resetting to NoState also lowers the parent's failure count, so the parent loses its
            // Fail state once none of its children fail.
            m_functiontestDictionary[testID].setNewStatus( CFunctionTestXML.MyTestStatus.NoState );
            m_functiontestDictionary[testID].errorText = "";
            m_functiontestDictionary[testID].TestResultOnSuccess = "";
            m_XMLTestFiles.Add( m_functiontestDictionary[testID] );
         }

         MultipleFunctionTestsControlUnit();
      }

      /// <summary>
      /// Resets the run state and computes the row total used as the progress denominator; it uses
      /// the m_XMLTestFiles list built by generateTreeView.
      /// </summary>
      public void loadThisFunctionTests( string[] a_allXMLFilesToLoad )
      {
         initMember();

         // calculate the overall amount of testing precedures for the progress bar
         m_masterLog.TestCount = m_XMLTestFiles.Count;
         // Reads every test file once just to count the rows in all of its tables.
         for ( int testFileIndex = 0; testFileIndex < m_XMLTestFiles.Count; testFileIndex++ )
         {
            CTurboDataSet XMLdataSet = new CTurboDataSet();
            XMLdataSet.readXml( m_XMLTestFiles[ testFileIndex ].fullName );
            for ( int tableIndex = 0; tableIndex < XMLdataSet.getTableCount(); tableIndex++ )
            {
               CTurboDataTable XMLTable = XMLdataSet.getTable( tableIndex );
               m_nTotalRowCount += XMLTable.rowCount;
            }
         }
      }

      /// <summary>
      /// Rebuilds the dictionary, the flat test list and the tree from scratch, so nodes from an
      /// earlier call are dropped.
      /// </summary>
      public void generateTreeView( string[] a_allXMLFilesToLoad )
		{

			m_functiontestDictionary = new Dictionary<string, CFunctionTestXML>();
			m_XMLTestFiles = new List<CFunctionTestXML>();
			// The root's fullName is the text that addEmailtoListOfEmailsToSend compares against
			// to recognise files selected directly rather than through a control file.
			m_XMLTreeRootNode = new CFunctionTestXML("1", "Gewählte XML Dateien", null);
			foreach ( CFunctionTestXML xmlTreeChild in generateChildrenList( a_allXMLFilesToLoad, m_XMLTreeRootNode ) )
				m_XMLTreeRootNode.Children.Add(xmlTreeChild);

		}

      /// <summary>
      /// For each non-control file it loads the configuration, records whether loading succeeded
      /// and registers the loaded node in the dictionary.
      /// </summary>
      public void loadDataToCFunctionTestXMLs( string[] a_allXMLFilesToLoad, CWPFLanguageResourceManager a_rm)
      {
			foreach ( CFunctionTestXML xmlFile in m_XMLTestFiles )
         {
				if ( CTestControlFile.isControlFile(xmlFile.fullName) )
            {
					xmlFile.loadSuccesfull = true;
				}
				else
            {
               xmlFile.TestData = new  CTestConfiguration( database, xmlFile );
               xmlFile.TestData.SetLanguageResourceManager (a_rm);
               xmlFile.TestData.loadTestConfiguration( xmlFile.fullName );
					// This replaces the separate instance that generateChildrenList stored under
					// the same id, so the dictionary and m_XMLTestFiles then share the loaded
					// node.
					m_functiontestDictionary[xmlFile.id] = xmlFile;
					if ( xmlFile.TestData.generateSuccesfull )
               {
						xmlFile.loadSuccesfull = true;
					}
					else
               {
						xmlFile.loadSuccesfull = false;
						// Marking Fail here also propagates to the parent nodes, so a file that
						// cannot be loaded shows up as failed in the tree before any test runs.
						xmlFile.setNewStatus( CFunctionTestXML.MyTestStatus.Fail );
						xmlFile.errorText = xmlFile.TestData.FailText;
					}
				}
			}
		}

      /// <summary>
      /// initialize member variables
      /// </summary>
      private void initMember()
		{
         // Resets node status, the file index, logs and report lists, and row counters before a
         // new run.
         foreach ( CFunctionTestXML xmlFile in m_XMLTestFiles )
         {
            xmlFile.setNewStatus( CFunctionTestXML.MyTestStatus.NoState );
         }
         m_nTestFileIndex = 0;

         m_masterLog = new CMasterLog();

         m_testRunLogs = new List<CTestRunLogFile>();

         m_listOfEmailsToSend = new List<CEmailReports>();

         // The total starts at 1 rather than 0, so with 30 counted rows the denominator is 31 and
         // progress never divides by zero.
         m_nTotalRowCount = 1;
         m_nAlreadyDoneRowCount = 0;
         m_nRowCountActualDoing = 0;

         // Written to the field directly, so no PropertyChanged is raised here; the first computed
         // value in the run loop replaces it.
         m_fProgress = 50;

      }

      /// <summary>
      /// Builds the child nodes of a_XMLTreeElement for the given paths, recursing into control
      /// files and appending every non-control file to m_XMLTestFiles.
      /// </summary>
      private List<CFunctionTestXML> generateChildrenList( string[] a_XmlFiles, CFunctionTestXML a_XMLTreeElement)
		{
			List<CFunctionTestXML> xmlList = new List<CFunctionTestXML>();
			string id;
			// Ids are the parent id plus the child index padded to four digits: under root "1" the
			// first child gets "10000" and the eleventh "10010", and that child's first child gets
			// "100000000".
			for ( int i = 0; i < a_XmlFiles.Length; i++ )
			{
				//generate unique numbers for the XML tree
				if ( xmlList.Count <= 9 )
                  id = a_XMLTreeElement.id + "000" + xmlList.Count;
				else if ( xmlList.Count <= 99 )
					id = a_XMLTreeElement.id + "00" + xmlList.Count;
				else if ( xmlList.Count <= 999 )
					id = a_XMLTreeElement.id + "0" + xmlList.Count;
				else
					id = a_XMLTreeElement.id + xmlList.Count;

				//Add XML to List and Dictionary with the path of the called files and their Id.
				//Filter out the unusable XMLs (if they dont have a :\
				if ( a_XmlFiles[i].Contains( @":" ) )
               {
                  // The dictionary receives a separate node with the same id and path; the loaded
                  // instance replaces it in loadDataToCFunctionTestXMLs.
                  xmlList.Add( new CFunctionTestXML( id, a_XmlFiles[ i ], a_XMLTreeElement ) );
                  m_functiontestDictionary.Add( id, new CFunctionTestXML( id, a_XmlFiles[ i ], a_XMLTreeElement ) );
               }
                  
				//Generate Paths
				else
				{
					// A relative path is resolved against the parent's path without its last two
					// parts (file name and extension); such nodes are not added to the dictionary
					// here.
					string[] splitFileFath1 = a_XMLTreeElement.fullName.Split( new string[] { ".", @"\" }, StringSplitOptions.None );

					string searchAndUseFilePath = "";
					for ( int j = 0; j < splitFileFath1.Length - 2; j++ )
					{
						searchAndUseFilePath = Path.Combine( searchAndUseFilePath, splitFileFath1[j] );
                  }
					searchAndUseFilePath = Path.Combine( searchAndUseFilePath, a_XmlFiles[i] );

					xmlList.Add( new CFunctionTestXML( id, searchAndUseFilePath, a_XMLTreeElement ) );
				}

				// Control files become inner nodes whose children come from the files they list;
				// the continue also skips the else branch, so a self-listing file is neither
				// expanded nor counted as a test.
				if ( CTestControlFile.isControlFile(a_XmlFiles[i]) )
				{
					// a control file that lists itself is not expanded again (infinite recursion)
					if ( a_XmlFiles[i] == a_XMLTreeElement.fullName )
						continue;
					//falls es sich um eine Control Datei handelt, muss diese rekursiv bearbeitet werden.
					//erste Phase: Vorbereitung, Laden der xml und pfad aktualisieren
					string[] splitFilePath = a_XmlFiles[i].Split( '\\' );
					// Directory of the control file: every backslash-separated part except the
					// last, e.g. "C:\a\b\ctrl.xml" gives "C:\a\b".
					string filePath = splitFilePath[0];
					for ( int j = 1; j < splitFilePath.Count()-1; j++ )
					{
						filePath = filePath + @"\" + splitFilePath[j];
					}
					//zweite Phase: Laden der in der Controldatei angegeben xmldateien
					CLoadDatafromTestControlXML controlFile = new CLoadDatafromTestControlXML( a_XmlFiles[i], filePath );
					// The node just added for the control file becomes the parent in the recursive
					// call, so nested control files build deeper subtrees.
					string[] controlFiles = controlFile.deliverTestXMLPaths();
					//Achtung: Rekursion! Rufe die Treeview Generierung erneut auf, diesmal mit den geladenen Controldateien
					foreach ( CFunctionTestXML xml in generateChildrenList( controlFiles, xmlList[xmlList.Count - 1] ) )
					{
						xmlList[xmlList.Count - 1].Children.Add( xml );
					}
				}
				else
				{
					// The parent's count of direct test children becomes TestCount in that control
					// file's run log.
					a_XMLTreeElement.howManyChildrensAreTests++;
					m_XMLTestFiles.Add( xmlList[xmlList.Count - 1] );
				}
			}
			return xmlList;
      }

      /// <summary>
      /// Hands the run loop to the invoke wrapper created for the main window, and it is re-entered
      /// through here after each test.
      /// </summary>
      internal void MultipleFunctionTestsControlUnit()
      {
         new CWPFInvokeWrapper(Application.Current.MainWindow).beginInvoke( new Action( MultipleFunctionTestsControlUnitInvoked ) );
      }

      /// <summary>
      /// Re-entrant run loop: each entry credits the previous file's rows to progress, checks the
      /// stop conditions, then either starts the next valid test and returns, or logs the invalid
      /// file and moves on; the completion block runs only once the list is exhausted or the run is
      /// aborted.
      /// </summary>
      private void MultipleFunctionTestsControlUnitInvoked()
      {
         if ( !isTestingActive )
            isTestingActive = true; // Bind to isTestingActive getter if end of control unit has been reached.

         while ( true )
         {
            // calculate progress value for progress bar
            m_nAlreadyDoneRowCount = m_nAlreadyDoneRowCount + m_nRowCountActualDoing;

            // Guards the division; after initMember the total is at least 1.
            if ( m_nTotalRowCount != 0.0 )
               progress = m_nAlreadyDoneRowCount / m_nTotalRowCount;
            else
               progress = 0.0;

            // if stopIfFailed is true and the last test failed -> stop testing			
            if ( m_nTestFileIndex > 0 && m_XMLTestFiles[m_nTestFileIndex - 1].status == CFunctionTestXML.MyTestStatus.Fail && m_XMLTestFiles[ m_nTestFileIndex - 1 ].TestData.stopIfFailed )
               m_nTestFileIndex = m_XMLTestFiles.Count;

            // Reached when the previous failed test asked to stop (index was moved to the end),
            // when all files are done, or when the run was aborted.
            if ( m_nTestFileIndex >= m_XMLTestFiles.Count || isAborted )
               break;

            // Set before any logging, so run-log entries and attachments for this file are grouped
            // under its calling control file.
            m_currentTestControl = m_XMLTestFiles[ m_nTestFileIndex ].parent.fullName;
            m_nRowCountActualDoing = 0;

            // load next xml test procedure and count row values for progress bar
            CTurboDataSet XMLFileDataSet = new CTurboDataSet();
            // The row count of this file is credited to progress on the next loop entry, after its
            // test has run.
            XMLFileDataSet.readXml( m_XMLTestFiles[ m_nTestFileIndex ].fullName );

            for ( int tableCounter = 0; tableCounter < XMLFileDataSet.getTableCount(); tableCounter++ )
            {
               CTurboDataTable XMLFileDataTable = XMLFileDataSet.getTable( tableCounter );
               m_nRowCountActualDoing += XMLFileDataTable.rowCount;
            }

            // load and prepair data in xmlTestData
            TestConfiguration = m_XMLTestFiles[ m_nTestFileIndex ].TestData;

            // if the xml file was loaded and a test procedure contains datarows -> perform them
            if ( TestConfiguration.generateSuccesfull && TestConfiguration.mailAdressExists )
            {
               // A file that loaded successfully and has mail addresses is started, and the method
               // returns at once; the index has already advanced when it is entered again.
               StartFunctionTest();
               m_nTestFileIndex++;
               return;
            }
            else
            {
               // Files that are not run are failed and logged here, so they appear in the run log
               // and e-mail report like failed tests.
               m_XMLTestFiles[ m_nTestFileIndex ].setNewStatus( CFunctionTestXML.MyTestStatus.Fail );
               addFailedObjectToLogFiles( TestConfiguration.filePathName + Environment.NewLine +
                  TestConfiguration.FailText );

               // falls die jezige datei fehlschlägt oder 1 zurück gibt, muss eine Mail an den Punkt geschickt werden, der in der Datei angegeben wurde

               TestConfiguration.FunctionTestXML.errorText = TestConfiguration.filePathName + Environment.NewLine + TestConfiguration.FailText;
               
               // Reports go to the file's own addresses when it has any, otherwise to a fixed
               // default address.
               if ( TestConfiguration.mailAdressExists )
               {
                  addEmailtoListOfEmailsToSend( TestConfiguration.mailAdresses );
               }
               else
               {
                  var host = System.Net.Dns.GetHostEntry( System.Net.Dns.GetHostName() );
                  addEmailtoListOfEmailsToSend( "autotest.reports@mail.example" );
               }
               m_nTestFileIndex++;
            }
         }

         // Saving and sending are skipped on abort and for runs started from the context menu, but
         // the flags below are still reset.
         if ( !isAborted && !TestStartedByContextMenu )
         {
            m_masterLog.completeMasterLog( m_testRunLogs );
            m_masterLog.safeLogFile( DirectoryPath , true);

            foreach ( CTestRunLogFile testRunLogs in m_testRunLogs )
            {
               testRunLogs.safeLogFile( DirectoryPath , false);
            }

            foreach ( CFailedDisplayObject displayObject in m_FailedDisplayList )
            {
               displayObject.saveDisplayPicsAsFiles();
            }

            if ( shouldTestDocuBeCreated )
            {
               // The document is written beside the log folder with the same name plus ".docx".
               CTestDocumentation testDocumentation = new CTestDocumentation( DirectoryPath + ".docx" );
               testDocumentation.CreateTestDocumentation( m_XMLTreeRootNode, m_TestControlToDoc );
            }

            // Only batch runs send the collected e-mails, restore defaults and close the main
            // window.
            if ( areFunctionTestsStartedByBatchFile )
            {
               foreach ( CEmailReports email in m_listOfEmailsToSend )
               {
                  email.sendEmail();
               }

               isTestingActive = false;
               appRemoteControl.loadDefaults();
               Application.Current.MainWindow.Close();
            }
         }

         // Clears both flags so the next run starts in its default mode and listeners see testing
         // end.
         TestStartedByContextMenu = false;
         isTestingActive = false;
      }


		/// <summary>
		/// Starts the next test procedure 
		/// </summary>
		private void StartFunctionTest()
		{
         // A new CFunctionTest is created for each file and kept in m_currentFunctionTest.
         m_currentFunctionTest = new CFunctionTest( this );
         m_currentFunctionTest.startFunctionTest();
      }

      /// <summary>
      /// Keeps one report per address, compared without regard to case; each further failure for
      /// that address raises its count and adds the log attachment for the current control file
      /// only if it is not already listed.
      /// </summary>
      internal void addEmailtoListOfEmailsToSend( string a_EmailAddy)
      {
         bool adressFound = false;
         if ( m_listOfEmailsToSend.Count > 0 )
         {
            foreach ( CEmailReports item in m_listOfEmailsToSend )
            {
               if (item.EmailAdress.ToLower()  == a_EmailAddy.ToLower())
               {
                  adressFound = true;
                  item.FehlerAnzahl++;

                  bool pathinlist = false;
                  // The root node's name means the file was selected directly, so its failures go
                  // into one shared text file.
                  if ( m_currentTestControl == "Gewählte XML Dateien" )
                  {
                     foreach ( string filepath in item.Attachmentpaths )
                     {
                        string path = Path.Combine(DirectoryPath,
                           "Direkt_aufgerufeneXMLs.txt");
                        if ( filepath.Contains( path ) )
                        {
                           pathinlist = true;
                           break;
                        }
                     }

                     if ( !pathinlist )
                     {
                        item.Attachmentpaths.Add( Path.Combine( DirectoryPath,
                              "Direkt_aufgerufeneXMLs.txt" ) );
                     }
                  }
                  else
                  {
                     // The control file name without extension names the attachment:
                     // "C:\t\Engine.xml" splits into C:, t, Engine and xml, giving "Engine.txt" in
                     // DirectoryPath.
                     string[] splitFilepathByengine =
                        m_currentTestControl.Split( new string[] { ".", @"\" },
                           StringSplitOptions.None );
                     // file endet beim 2. wert von hinten

                     foreach ( string filepath in item.Attachmentpaths )
                     {
                        if ( filepath.Contains( splitFilepathByengine[
                           splitFilepathByengine.Length - 2] + ".txt" ) )
                        {
                           pathinlist = true;
                           break;
                        }
                     }
                     
                     if ( !pathinlist )
                     {
                        // DateiPfad zusammenbauen
                        string filePath = Path.Combine(DirectoryPath,
                           splitFilepathByengine[splitFilepathByengine.Length - 2] + ".txt");

                        item.Attachmentpaths.Add( filePath );
                     }
                  }

                  // A pending failure screen is attached to only one report and then queued in
                  // m_FailedDisplayList, whose pictures are saved when the run finishes.
                  if ( m_FailureScreen != null )
                  {
                     item.Attachmentpaths.Add( m_FailureScreen.FileSaveName_Actual);
                     item.Attachmentpaths.Add( m_FailureScreen.FileSaveName_Saved );

                     m_FailedDisplayList.Add( m_FailureScreen );
                     m_FailureScreen = null;
                  }

                  break;
               }
            }
         }
         if ( !adressFound )
         {
            CEmailReports newEmailReport;
            newEmailReport = new CEmailReports(a_EmailAddy, DirectoryPath);

            // A new report gets the same attachment choice as an existing one: the shared file for
            // directly selected files, otherwise the control file's text file.
            if ( m_currentTestControl == "Gewählte XML Dateien" )
            {
               string filePath = Path.Combine(DirectoryPath,
                  "Direkt_aufgerufeneXMLs.txt");

               newEmailReport.Attachmentpaths.Add( filePath );
            }
            else
            {
               string[] splitFilepathByengine = m_currentTestControl.Split( new string[] { ".", @"\" },
                  StringSplitOptions.None );
               // file endet beim 2. wert von hinten

               string filePath = Path.Combine(DirectoryPath,
                  splitFilepathByengine[splitFilepathByengine.Length - 2] + ".txt");

               newEmailReport.Attachmentpaths.Add( filePath );
            }
            m_listOfEmailsToSend.Add( newEmailReport );

            if ( m_FailureScreen != null )
            {
               newEmailReport.Attachmentpaths.Add( m_FailureScreen.FileSaveName_Actual );
               newEmailReport.Attachmentpaths.Add( m_FailureScreen.FileSaveName_Saved );

               m_FailedDisplayList.Add( m_FailureScreen );
               m_FailureScreen = null;
            }
            

         }
      }

      /// <summary>
      /// Groups failure text by calling control file; text containing "Symptom" counts as a failed
      /// test, any other text counts as a failed XML and is also added once to the master log's
      /// defect list.
      /// </summary>
      internal void addFailedObjectToLogFiles( string a_FehlerText )
      {

         bool accesIsDone = false;
         for ( int i = 0; i < m_testRunLogs.Count(); i++ )
         {
            if ( m_testRunLogs[i].AufrufendeDatei == m_currentTestControl )
            {
               if (a_FehlerText.Contains("Symptom"))
               {
                  m_testRunLogs[i].failedTests++;
               }
               else
               {
                  m_testRunLogs[i].failedXMLs++;

                  bool isNewDefectTestXML = true;
                  // Exact string comparison, so the same file with a different error text is
                  // listed again.
                  foreach ( string defectTestXML in m_masterLog.defectTestXMLFiles )
                  { 
                     if (defectTestXML == a_FehlerText)
                     {
                        isNewDefectTestXML = false;
                     }
                  }

                  if ( isNewDefectTestXML )
                  {
                     m_masterLog.defectTestXMLFiles.Add( a_FehlerText );
                  }

               }

               // Each entry is followed by a blank line to separate it from the next one.
               m_testRunLogs[i].LogfileText = m_testRunLogs[i].LogfileText + Environment.NewLine + 
                                              a_FehlerText + Environment.NewLine + 
                                              Environment.NewLine;

               accesIsDone = true;
               break;
            }
         }

         // First failure for this control file: a new log is created with its counter set to 1.
         if ( !accesIsDone )
         {
            CTestRunLogFile newLogFile = new CTestRunLogFile();

            newLogFile.AufrufendeDatei = m_currentTestControl;

            // TestCount is taken from the parent of the first listed file whose parent matches the
            // current control file.
            foreach ( CFunctionTestXML XMLFile in m_XMLTestFiles )
            {
               if ( XMLFile.parent.fullName == m_currentTestControl )
               {
                  newLogFile.TestCount = XMLFile.parent.howManyChildrensAreTests;
                  break;
               }
            }

            if ( a_FehlerText.Contains( "Symptom" ) )
            {
               newLogFile.failedTests = 1;
            }
            else
            {
               newLogFile.failedXMLs = 1;
            }

            newLogFile.LogfileText = "Aufrufende Testdatei: " + m_currentTestControl + Environment.NewLine +Environment.NewLine +
                                     a_FehlerText + Environment.NewLine + Environment.NewLine;

            m_testRunLogs.Add( newLogFile );
         }
      }

      /// <summary>
      /// DirectoryPath must already be set, since the screen's file names are derived from it; the
      /// screen waits for the next e-mail report.
      /// </summary>
      internal void addFailureScreen( CFailedDisplayObject a_FailureScreen )
      {
         m_FailureScreen = a_FailureScreen;
         m_FailureScreen.setFilePaths( DirectoryPath );
      } 
   }
   #endregion

   #region CFunctionTestXML

   /// <summary>
   /// Tree node for a control file, a test file or the root; it carries run status, error text and
   /// measured duration, and updates its parent's status and totals.
   /// </summary>
   public class CFunctionTestXML : INotifyPropertyChanged
	{
      /// <summary>
      /// An observable collection, so changes to the children list reach bound views.
      /// </summary>
      private IList<CFunctionTestXML> m_children = new ObservableCollection<CFunctionTestXML>();
      public IList<CFunctionTestXML> Children { get { return m_children; } }

      private bool m_isSelected;
      private string m_strDescription = string.Empty;
      private string m_strErrorText = string.Empty;
      private MyTestStatus m_status;

      public CTestConfiguration TestData;

		private TimeSpan m_testDuration;

		public enum MyTestStatus
		{
			NoState = 0,
			Fail = 1,
			Success = 2
		}

      /// <summary>
      /// Combines the error text and, when a duration exists, a line such as "Testdauer: 0.01:02:03
      /// d.h:min:sec" for 1 h 2 min 3 s.
      /// </summary>
      public string description
		{
			get
			{
				string text = this.TestDuration == TimeSpan.Zero ? string.Empty : "Testdauer: " + this.TestDuration.ToString("d\\.hh\\:mm\\:ss") + " d.h:min:sec";
				m_strDescription = string.Format( "{0}{1}{2}", this.errorText, string.IsNullOrEmpty( this.errorText ) ? string.Empty : "\n", text );

				return m_strDescription;
			}
		}

      public string name { get; set; }
      public string errorText
		{
			get { return m_strErrorText; }
			set
			{
				// Notifies "description" rather than "errorText", since the error text is shown
				// through description.
				if ( value != m_strErrorText )
				{
					m_strErrorText = value;
					if ( PropertyChanged != null )
					{
						PropertyChanged( this, new PropertyChangedEventArgs( "description" ) );
					}
				}
			}
		}

      /// <summary>
      /// Number of children currently counted as failed; setNewStatus uses it to decide when the
      /// node can drop back to NoState.
      /// </summary>
      public int FailedChildrenCounter { get; set; }

      public string fullName { get; private set; }

		/// <summary>
		/// A path containing ".xml" is shown by its last two parts, so "C:\a\b.xml" has the name
		/// "b.xml"; anything else keeps the full text, such as the root.
		/// </summary>
		public CFunctionTestXML( string a_id, string a_name, CFunctionTestXML a_parent)
		{
			this.fullName = a_name;
         this.loadSuccesfull = null;
			if (fullName.Contains(".xml"))
			{
				string[] splitName = fullName.Split(new string[] { ".", @"\" }, StringSplitOptions.None);
            name = splitName[splitName.Count() - 2] + "." + splitName[splitName.Count() - 1];
			}
			else
			{
				name = fullName;
			}
			id = a_id;
			parent = a_parent;
			FailedChildrenCounter = 0;
		}

		/// <summary>
		/// Fail marks every ancestor failed and raises the parent's failure count; Success marks
		/// the parent only if it has no status yet, so a failed parent stays failed; NoState lowers
		/// the count and resets the parent when it reaches zero.
		/// </summary>
		public void setNewStatus(MyTestStatus a_newStatus)
		{
			if ( this.parent != null)
			{
            if ( a_newStatus == MyTestStatus.Fail)
				{
					this.parent.setNewStatus(MyTestStatus.Fail);
					this.parent.FailedChildrenCounter++;
            }
            else if ( a_newStatus == MyTestStatus.Success && this.parent.status == MyTestStatus.NoState)
				{
					this.parent.setNewStatus(MyTestStatus.Success);
            }
            else if ( a_newStatus == MyTestStatus.NoState )
				{
					// The node's own status is read before it is overwritten below, so only a node
					// that was actually failed lowers the count.
					if (this.status == MyTestStatus.Fail)
						this.parent.FailedChildrenCounter--;

					if (this.parent.FailedChildrenCounter == 0)
						this.parent.setNewStatus(MyTestStatus.NoState);
            }
			}
			// Set last so the parent checks above see the old status.
			this.status = a_newStatus;
		}

      public event PropertyChangedEventHandler PropertyChanged;

		public string id { get; set; }

		/// <summary>
		/// Selecting a node also notifies description, so its text is refreshed when it is shown.
		/// </summary>
		public bool isSelected
		{
			get
			{ 
				return m_isSelected;
			}
			set
			{
				if ( m_isSelected != value )
				{
					m_isSelected = value;
					if ( PropertyChanged != null )
					{
						PropertyChanged( this, new PropertyChangedEventArgs( "isSelected" ) );
						if (value == true)
						{
                     PropertyChanged( this, new PropertyChangedEventArgs( "description" ) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Null until loadDataToCFunctionTestXMLs has processed the node, then true or false.
		/// </summary>
		public System.Nullable<bool> loadSuccesfull { get; set; }

		/// <summary>
		/// Both forwarding properties need TestData to be set and throw NullReferenceException
		/// before a configuration is loaded.
		/// </summary>
		public string[] mantisEntries
		{
			get { return TestData.mantisEntries; }
			set { TestData.mantisEntries = value; }
		}

		public CFunctionTestXML parent { get; set; }

		public string[] requirements
		{
			get { return TestData.requirements; }
			set { TestData.requirements = value; }
		}

		public MyTestStatus status
		{
			get { return m_status; }
			private set
			{
				if ( value != m_status)
				{
					m_status = value;
					if ( PropertyChanged != null )
					{
						PropertyChanged( this, new PropertyChangedEventArgs( "status" ) );
					}
				}
			}
		}

		public System.TimeSpan TestDuration
		{
			get { return m_testDuration; }
			private set
			{
				if ( value != m_testDuration)
				{
					m_testDuration = value;
					if ( PropertyChanged != null)
					{
                  PropertyChanged( this, new PropertyChangedEventArgs( "description" ) );
					}
				}
			}
		}

		public System.DateTime TestEndDateTime { get; private set; }

		public string TestResultOnSuccess { get; set; }

		public System.DateTime TestStartDateTime { get; private set; }

		public int howManyChildrensAreTests { get; set; }

		/// <summary>
		/// If the node already has a duration from an earlier run, it is subtracted from the parent
		/// first so the parent total does not count it twice; a duration made up only of whole
		/// hours does not trigger this check.
		/// </summary>
		public void setTestStartDateTime()
		{
			TestStartDateTime = DateTime.Now;

         if ( (TestDuration.Seconds != 0) || (TestDuration.Minutes != 0))
				this.parent.subTestDuration(TestDuration);
		}

		public void setTestEndDateTime()
		{
			TestEndDateTime = DateTime.Now;
			// A start time never set keeps the default year 1, so an end without a start records
			// no duration.
			if (TestStartDateTime.Year == DateTime.Now.Year)
			{
				TestDuration = TestEndDateTime - TestStartDateTime;
				this.parent.addTestDuration(TestDuration);
			}
      }

		/// <summary>
		/// Only the direct parent is updated; grandparents do not receive the duration.
		/// </summary>
		public void addTestDuration(TimeSpan a_duration)
		{
			TestDuration += a_duration;
      }

		public void subTestDuration(TimeSpan a_duration)
		{
			TestDuration -= a_duration;
		}
	}

   #endregion

   #region  CMessageBoxData
   /// <summary>
   /// Message box settings that round-trip through a five-field string separated by "|".
   /// </summary>
   public class CMessageBoxData
   {
      private CMessageBoxData( ProviderMessageBoxButtons a_buttons, ProviderMessageBoxResultEx a_result, string a_descriptionText, string a_MainQuestionText, string a_strCaption )
      {
         this.buttons = a_buttons;
         this.dialogResult = a_result;
         this.descriptionText = a_descriptionText;
         this.MainQuestionText = a_MainQuestionText;
         this.caption = a_strCaption;
      }

      /// <summary>
      /// Exactly five fields are required; any other count, including text that contains "|", gives
      /// NO buttons, a NO result and empty texts, and an unknown enum name makes Enum.Parse throw.
      /// </summary>
      public static CMessageBoxData parse( string a_MessageBoxData )
      {
         string[] ArrayMessageBoxData = a_MessageBoxData.Split( new string[] { "|" }, System.StringSplitOptions.None );
         if ( ArrayMessageBoxData.Length == 5 )
         {
            return new CMessageBoxData( (ProviderMessageBoxButtons)System.Enum.Parse( typeof( ProviderMessageBoxButtons ), ArrayMessageBoxData[0] ), (ProviderMessageBoxResultEx)System.Enum.Parse( typeof( ProviderMessageBoxResultEx ), ArrayMessageBoxData[1] ), ArrayMessageBoxData[2], ArrayMessageBoxData[3], ArrayMessageBoxData[4] );
         }
         else
            return new CMessageBoxData( ProviderMessageBoxButtons.NO, ProviderMessageBoxResultEx.NO, "", "", "" );
      }

      /// <summary>
      /// Produces the format parse reads, e.g. "NO|NO|desc|question|caption".
      /// </summary>
      public override string ToString()
      {
         return System.Convert.ToString( this.buttons ) + "|" + System.Convert.ToString( this.dialogResult ) + "|" + this.descriptionText + "|" + this.MainQuestionText + "|" + this.caption;
      }
      public ProviderMessageBoxButtons buttons { get; set; }

      public ProviderMessageBoxResultEx dialogResult { get; set; }

      public string descriptionText { get; set; }

      public string MainQuestionText { get; set; }

      public string caption { get; set; }
   }
   #endregion
}
