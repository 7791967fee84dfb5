/*
 * Runs one automatic function test against a connected controller as a step machine driven by
 * asynchronous callbacks. startFunctionTest connects, and the completion callbacks of the started
 * steps re-enter nextFunctionTestStep. That method uses StepCounter and ParameterListIndex to
 * write configuration values, optionally compare the display with stored expected content, check
 * pre-values, start the function, watch parameters while it runs and compare results with expected
 * values. Any entry in failedObjects diverts the run to a failure report, though pending
 * expected-value comparisons finish first. The last step starts the closing work (device file,
 * data logger export, disconnect), and disconnectEnd hands control back to the owning control
 * unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;

using IXRIRIO.CoreObjects;
using IXRIRIO.Common;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// Passes itself to the test step classes as their test environment, so they reach the
    /// database, the remote control interface and the configuration through the properties below,
    /// which forward to the control unit given to the constructor. All step state of a run lives in
    /// this instance. isTestActive is true from initFunctionTest until disconnectEnd or a failed
    /// connection.
    /// </summary>
    internal class CFunctionTest : ITestEnvironmentProvider_PLUS
    {
        /// <summary>
        /// Automatic provider installed while a step with message box data runs;
        /// nextFunctionTestStep compares it with the database entry to decide whether the saved
        /// provider has to be put back.
        /// </summary>
        internal CAutomaticMessageBoxProvider temporarilyMessageBoxProvider;
        

        /// <summary>
        /// Gibt an ob der Funktionstest derzeit läuft.
        /// </summary>
        public Boolean isTestActive { get ; private set; }

        /// <summary>
        /// Eigentzümerinformationen des Reglers.
        /// </summary>
        public IBaseDatabase database { get { return m_FunctionTestControlUnit.database; } }
        /// <summary>
        /// Schnittstelle zum Regler.
        /// </summary>
        public IApplicationRemoteControl appRemoteControl { get { return m_FunctionTestControlUnit.appRemoteControl; } }
        /// <summary>
        /// Eigenschaften des Testdurchlaufs siehe <see cref="CTestConfiguration"/>.
        /// </summary>
        public CTestConfiguration TestConfiguration { get { return m_FunctionTestControlUnit.TestConfiguration; } }   //wird auch in der weiter gegebenen Klasse benötigt
        /// <summary>
        /// Enthält das treeNote des Parameters.
        /// </summary>
        protected IBaseTreeNode parameterTreeNode { get; private set; } = null;


        /// <summary>
        /// Identifies this test to the remote control interface; the same value is passed to the
        /// connect call and to every disconnect call.
        /// </summary>
        private Guid m_guid = Guid.NewGuid();
        /// <summary>
        /// Source of the test configuration, database, resource strings, logging and mail queue;
        /// the public properties forward to it, so it has to be assigned before any of them is
        /// read.
        /// </summary>
        private IXRIRIO.View4.AutoTestAddOn.Funktionstest.CFunctionTestControlUnit m_FunctionTestControlUnit;
        /// <summary>
        /// Kept from the last active-value watch so the watchUntilFunctionEnds phase can ask on its
        /// next pass whether the function is still active; null until the first such watch starts.
        /// </summary>
        private CProofWatchParameterTestStep ProofWatchParameterUntilFunctionEnds; //parameter monitoring parameterlist/commands


        internal CFunctionTest(IXRIRIO.View4.AutoTestAddOn.Funktionstest.CFunctionTestControlUnit a_FunctionTestControlUnit)
        {
           
            // Assigned first because TestConfiguration, read right below, forwards to this object.
            m_FunctionTestControlUnit = a_FunctionTestControlUnit;
            // Failures recorded in this constructor stay in the list when the run starts, because
            // initFunctionTest does not clear it, so the first step after connecting goes straight
            // to the failure report.
            failedObjects = new List<CFailedObject>();
            // Both display modes open the same display reader on DisplayComPort; they differ only
            // in the failure text recorded when opening throws, for example when the port is
            // already in use. Other mode strings open nothing.
            if (TestConfiguration.DisplayTestsActivated && TestConfiguration.HowToCheckDisplay == "SPI")
            {
                // ID 0 marks a failure not tied to a parameter; the failure report prints it under
                // the connection label instead of a parameter name.
                try
                {
                    m_myDisplayData = new CDisplayData(this, TestConfiguration.DisplayComPort);
                }
                catch (Exception)
                {
                    // Port belegt -> Ausetzen. 
                    this.failedObjects.Add(new CFailedObject(0, m_FunctionTestControlUnit.RM.getString("strComPortErr") + TestConfiguration.SSPDisplayAdresses?.ToString() + m_FunctionTestControlUnit.RM.getString("strDisplayTest")));
                }
            }
            else if (TestConfiguration.DisplayTestsActivated && TestConfiguration.HowToCheckDisplay == "SSP") // Display testen via SSP
            {
                try
                {
                    m_myDisplayData = new CDisplayData(this, TestConfiguration.DisplayComPort);
                }
                //Im Falle, dass ein comPort bereits geöffnet ist. Fehler in FailedObjects merken, Fehlermeldung generieren und Testdurchlauf trotzdem fortsetzen.
                catch (Exception)
                {
                    // Port belegt -> Ausetzen. 
                    this.failedObjects.Add(new CFailedObject(0, m_FunctionTestControlUnit.RM.getString("strErrOpenInSSP")));
                }
            }
            

        }


        /// <summary>
        /// Installs an automatic message box provider for the coming step: the provider currently
        /// registered in the database under "MessageBoxProvider" is kept in m_defaultProvider and
        /// wrapped, so removeThisAsMessageBoxProvider can put it back later.
        /// </summary>
        private void setThisForMessageBoxProvider(CMessageBoxData MessageBoxData)
        {
            this.m_defaultProvider = (IMessageBoxProvider)this.database.getAdditionalValue("MessageBoxProvider");
            this.temporarilyMessageBoxProvider = new CAutomaticMessageBoxProvider(this.m_defaultProvider);
            this.temporarilyMessageBoxProvider.setMessageBoxData(MessageBoxData);
            this.database.setAdditionalValue("MessageBoxProvider", this.temporarilyMessageBoxProvider);
        }


        

        /// <summary>
        /// Puts the saved default provider back. If the automatic provider reports changed message
        /// box data, the test XML file is read again, the MessageBoxData cell in the table and row
        /// recorded by the current step (m_actualTable, m_actualRow) is overwritten with
        /// m_MessageBoxData as text, and the file is saved.
        /// </summary>
        private void removeThisAsMessageBoxProvider()
        {
            if (temporarilyMessageBoxProvider.MessageBoxDataChanged)
            {
                CTurboDataSet myXMLData = new CTurboDataSet();
                myXMLData.readXml(TestConfiguration.filePathName);
                CTurboDataTable messageTable = myXMLData.getTable(m_actualTable);
                messageTable.setItem(messageTable.indexOfColumn("MessageBoxData"), m_actualRow, m_MessageBoxData.ToString());
                myXMLData.saveXml(TestConfiguration.filePathName);
            }
            this.database.setAdditionalValue("MessageBoxProvider", this.m_defaultProvider);
        }
        /// <summary>
        /// Writes the display content the user accepted into the DisplayData cell of the current
        /// step's table and row, with the same read, change and save sequence on the test XML file.
        /// </summary>
        private void saveDisplayDataToXML(string a_strDisplayData)
        {
            CTurboDataSet myXMLData = new CTurboDataSet();
            myXMLData.readXml(TestConfiguration.filePathName);
            CTurboDataTable messageTable = myXMLData.getTable(m_actualTable);
            messageTable.setItem(messageTable.indexOfColumn("DisplayData"), m_actualRow, a_strDisplayData);
            myXMLData.saveXml(TestConfiguration.filePathName);
        }
        /// <summary>
        /// Advances the test until an asynchronous step is started or the run ends. Each pass of
        /// the loop handles the current StepCounter phase. A phase that starts device I/O, a test
        /// step or a display read passes this method as the callback, clears bContinueLoop and
        /// leaves, and the callback re-enters here to continue. Phases that need no I/O only move
        /// the counters and let the loop run again.
        /// </summary>
        private void nextFunctionTestStep()
        {
            //eventuell nicht besonders schöne lösung aber geht.
            if (database.getAdditionalValue("MessageBoxProvider") == this.temporarilyMessageBoxProvider)
            {
                // Each step installs its own automatic provider, so it is taken out again, with
                // any changed answers written back, before the next step is chosen.
                removeThisAsMessageBoxProvider();
            }
            
            // A break inside the switch only leaves the switch, so every phase that starts
            // asynchronous work must clear this flag before breaking, or the loop would run the
            // next phase at once.
            bool bContinueLoop = true;
            while (bContinueLoop)
            {
                //wenn nicht alle configparameter gesetzt wurden und der Fehlerspeicher Einträge enthält wird der Test abgebrochen endPunkt und die nächsten schritt sind exclusive
                if (failedObjects.Count > 0 && (StepCounter != myStepCounterEnum.compareValuestoExpectedValues || ParameterListIndex >= TestConfiguration.monitoringParameterList.Count))
                {


                    //Auslesen der DatalogerDaten, sofern diese gewünscht sind. 
                    //Die restlichen Schnitte erfolgen im Rückruf readDataLoggerData
                    if (TestConfiguration.saveDataLoggerData) 
                    {
                        // The failure path is taken when failedObjects is not empty, unless the
                        // run is comparing expected values and items are left; then the
                        // comparisons go on so every expected value is checked before the report.
                        // For example, with three monitoring items and a failure found at item 0,
                        // the report follows once ParameterListIndex reaches 3. Reading the data
                        // logger ends in saveDataLoggerData, which starts the disconnect; without
                        // it the disconnect is started here.
                        readDataLoggerData();
                    }
                    else
                    {
                        appRemoteControl.beginDisconnectFromDevice(m_guid, CAsyncCommResult.wrap(disconnectEnd), true );
                    }
                    
                    if (TestConfiguration.saveTroFile)
                    {
                        // The full device read is started in addition to the data logger read or
                        // disconnect above; SaveFile writes the .tro file when it completes.
                        appRemoteControl.beginReadCompleteDevice(CAsyncCommResult.wrap(SaveFile), null);
                    }

                    // The status is set to Fail before the report text is built; errorText
                    // receives the complete report further down.
                    TestConfiguration.FunctionTestXML.setNewStatus(CFunctionTestXML.MyTestStatus.Fail);

                    // FehlerText bzw. zu speichernder Fehler
                    string strErrorText = this.m_FunctionTestControlUnit.RM.getString("strFailureInXml") + m_FunctionTestControlUnit.TestConfiguration.filePathName + Environment.NewLine + Environment.NewLine;

                    // Adds one line per failure: its ID, a parameter name and the symptom text,
                    // separated by tabs.
                    foreach (CFailedObject failRef in failedObjects)
                    {
                        String strParameterName;
                        // A nonzero ID is looked up in the current tree table; ID 0 comes from
                        // connection, COM port and display read failures and gets the connection
                        // label instead.
                        if (failRef.ID != 0)
                        {
                            strParameterName = m_FunctionTestControlUnit.database.currentTreeTable.nodeDictionary[failRef.ID].treeItemParameter.name;
                        }
                        else
                        {
                            strParameterName = this.m_FunctionTestControlUnit.RM.getString("strConnEst");
                        }

                        strErrorText += this.m_FunctionTestControlUnit.RM.getString("strParamId ") + failRef.ID + "\t" + this.m_FunctionTestControlUnit.RM.getString("strParameterName") + strParameterName + "\t Symptom: " + failRef.Test + Environment.NewLine;

                    }
                    // Only the last mismatching display pair is kept, since SaveDisplayScreen
                    // replaces it each time, and only the batch-mode display checks record one.
                    if (m_failedScreens != null)
                    {
                        m_FunctionTestControlUnit.addFailureScreen(m_failedScreens);
                    }
                    // The report goes to the log files, and the configured mail addresses are
                    // queued through the control unit.
                    m_FunctionTestControlUnit.addFailedObjectToLogFiles(strErrorText);

                    m_FunctionTestControlUnit.addEmailtoListOfEmailsToSend(TestConfiguration.mailAdresses);
                    TestConfiguration.FunctionTestXML.errorText = strErrorText;
                    //Im Anschluss besteht die Möglichkeit auch noch den tro zu speichern und beziehungsweise oder den Datenlogger auszulesen.
                    break;
                }
                else
                {
                    // Phases follow the enum order: write configuration values with an optional
                    // display check after each, check pre-values, start the function, check the
                    // display after the start, watch until the function ends, then compare
                    // expected values with an optional display check per item.
                    switch (StepCounter)
                    {
                        case myStepCounterEnum.configure:
                            // ParameterListIndex walks configurationList; once it passes the end
                            // the phase switches to the pre-value checks.
                            if (ParameterListIndex < TestConfiguration.configurationList.Count)
                            {
                                // An item that depends on another parameter (nonzero
                                // crossReferenceParameterTID) has that parameter read from the
                                // device first; ReadCrossReferenceParameterEnd stores the value
                                // and re-enters this method with the index unchanged, so the same
                                // item is handled again afterwards.
                                if (((CConfigurationParameterItem)TestConfiguration.configurationList[ParameterListIndex]).crossReferenceParameterTID != 0
                                    && !((CConfigurationParameterItem)TestConfiguration.configurationList[ParameterListIndex]).isCrossReferenceUpdated)
                                {
                                    IBaseTreeNode parameterTreeNode = this.database.currentTreeTable.nodeDictionary[((CConfigurationParameterItem)TestConfiguration.configurationList[ParameterListIndex]).crossReferenceParameterTID];
                                    this.ReadConfigCrossReferenceParameter(parameterTreeNode, nextFunctionTestStep);
                                    bContinueLoop = false;
                                    break;
                                }
                                else
                                {
                                    // Starts writing the item; the counters are moved after the
                                    // call. With a display check for this item, ParameterListIndex
                                    // is kept and the next pass goes to
                                    // verifyDisplayAfterConfigurationChanged, which advances the
                                    // index and steps back to configure; otherwise the index moves
                                    // straight to the next item.
                                    setConfigurationParameter(this.nextFunctionTestStep);
                                    bContinueLoop = false;
                                    if (TestConfiguration.configurationList[ParameterListIndex].isDisplayCheckEnabled && TestConfiguration.DisplayTestsActivated)
                                    {
                                        StepCounter++;
                                    }
                                    else
                                    {
                                        ParameterListIndex++;
                                    }
                                    break; 
                                }

                            }
                            else
                            {
                                // All configuration items are done: the index resets and
                                // StepCounter jumps two phases, from configure to
                                // proofPreValue_startFunction, past the configuration display
                                // check.
                                this.ParameterListIndex = 0;
                                StepCounter += 2;

                                //skip listcounter 0
                                if (this.TestConfiguration.monitoringParameterList.Count > 0
                                    && ((CMonitoringParameterItem)TestConfiguration.monitoringParameterList[ParameterListIndex]).preValues[0] != "")
                                {
                                    // Item 0 is handled here. With a pre-value it is checked now
                                    // and proofWatchParametersPreValues advances the index;
                                    // without one the index is advanced below, so the pre-value
                                    // phase goes on at item 1.
                                    bContinueLoop = false;
                                    this.proofWatchParametersPreValues(nextFunctionTestStep);
                                    break; //break while, return;
                                }
                                this.ParameterListIndex++;
                            }
                            break;
                        case myStepCounterEnum.verifyDisplayAfterConfigurationChanged:

                            // The display is compared only after a fresh read: the first pass
                            // starts readDisplayData and leaves, the read calls back, and once
                            // isDisplayDataActual is true this branch runs and clears it, so the
                            // next check reads again.
                            if (this.m_myDisplayData.isDisplayDataActual)
                            {
                                m_myDisplayData.isDisplayDataActual = false;

                                // The expected screen is kept as pieces of hex text, joined here
                                // and turned into bytes before it is converted to a bitmap.
                                var strExpectedDisplayData = "";
                                for (var i = 0; i < TestConfiguration.configurationList[ParameterListIndex].displayData.Count(); i++)
                                {
                                    strExpectedDisplayData += TestConfiguration.configurationList[ParameterListIndex].displayData[i];
                                }
                                // The live data comes as a list of byte arrays and the expected
                                // data as one array, so two different converters build the two
                                // bitmaps.
                                CWriteableBitmapWithPixelsSavedInArray ActualScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsListOfByteArrays(this.m_myDisplayData.DisplayData);
                                CWriteableBitmapWithPixelsSavedInArray savedScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsByteArray(CHexEncoding.getBytes(strExpectedDisplayData));
                                // The live screen goes into the first parameter and the expected
                                // one into the second. On a mismatch in the checked areas an
                                // interactive run asks the user: rejecting or closing the dialog
                                // records a failure for the item, and accepting saves the live
                                // display as the item's display data in the XML file. A batch run
                                // cannot ask, so a mismatch is a failure and both screens are kept
                                // with the checked areas highlighted.
                                if (DisplayCheckHasToBeenDoneManually(ActualScreen, savedScreen, TestConfiguration.configurationList[ParameterListIndex].displayArea)) //threadWindow Checks if there is a Nex screen if NO close the thread, when YES return; (new Thread Window build in CDisplayScreenWindow.cs)
                                {

                                    if (!m_FunctionTestControlUnit.areFunctionTestsStartedByBatchFile)
                                    {
                                        // ShowDialog blocks until the window closes; only a true
                                        // result counts as accepted.
                                        bool? response = (new CDisplayScreenWindow(ActualScreen.Screen)).ShowDialog();
                                        if (response == false || response == null)
                                        {
                                            this.failedObjects.Add(new CFailedObject(TestConfiguration.configurationList[ParameterListIndex].treeId,
                                                                                         this.m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.configurationList[ParameterListIndex].name));
                                        }
                                        else
                                        {
                                            saveDisplayDataToXML(m_myDisplayData.getDisplayDataString(TestConfiguration.HowToCheckDisplay.ToUpper()));
                                        }
                                    }
                                    else
                                    {
                                        this.failedObjects.Add(new CFailedObject(TestConfiguration.configurationList[ParameterListIndex].treeId,
                                                                            m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.configurationList[ParameterListIndex].name));
                                        ActualScreen.highlightAreasToCheck(this.TestConfiguration.configurationList[ParameterListIndex].displayArea);
                                        savedScreen.highlightAreasToCheck(this.TestConfiguration.configurationList[ParameterListIndex].displayArea);
                                        SaveDisplayScreen(ActualScreen, savedScreen);
                                    }



                                }




                                // Moves to the next configuration item and back to configure,
                                // which undoes the StepCounter++ made when the write was started.
                                ParameterListIndex++;
                                StepCounter--;
                            }
                            else
                            {
                                bContinueLoop = false;
                                // Starts a display read in the configured mode; its callback
                                // re-enters here with fresh data.
                                readDisplayData(nextFunctionTestStep, TestConfiguration.HowToCheckDisplay);
                                break;
                            }
                            break;
                        case myStepCounterEnum.proofPreValue_startFunction:
                            // Pre-value phase: items whose first pre-value is empty are passed
                            // over without I/O.
                            if (ParameterListIndex < TestConfiguration.monitoringParameterList.Count)
                            {

                                if (((CMonitoringParameterItem)this.TestConfiguration.monitoringParameterList[this.ParameterListIndex]).preValues[0] != "")
                                {
                                    bContinueLoop = false;
                                    this.proofWatchParametersPreValues(this.nextFunctionTestStep);
                                    break; //break while, return
                                }
                                this.ParameterListIndex++;
                            }
                            else
                            {
                                // All pre-values are checked: the index resets, the phase moves to
                                // verifyDisplayAfterFunctionStart and the function is started; its
                                // completion callback continues with the display check after the
                                // start.
                                ParameterListIndex = 0;
                                StepCounter += 1;

                                bContinueLoop = false;
                                this.startFunction(this.nextFunctionTestStep);
                                break;
                            }
                            break;
                        // Only the first start item is used. Its display check follows the same
                        // read-then-compare sequence as after configuration, and the phase moves
                        // on once, whatever the result.
                        case myStepCounterEnum.verifyDisplayAfterFunctionStart:
                            //wenn nach anlaufen der Funktion
                            if (this.TestConfiguration.startParameterList[0].isDisplayCheckEnabled && TestConfiguration.DisplayTestsActivated)
                            {
                                if (this.m_myDisplayData.isDisplayDataActual)
                                {
                                    this.m_myDisplayData.isDisplayDataActual = false;

                                    var strExpectedDisplayData = "";
                                    for (var i = 0; i < this.TestConfiguration.startParameterList[0].displayData.Count(); i++)
                                    {
                                        strExpectedDisplayData += this.TestConfiguration.startParameterList[0].displayData[i];
                                    }
                                    CWriteableBitmapWithPixelsSavedInArray ActualScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsListOfByteArrays(this.m_myDisplayData.DisplayData);
                                    CWriteableBitmapWithPixelsSavedInArray savedScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsByteArray(CHexEncoding.getBytes(strExpectedDisplayData));
                                    if (DisplayCheckHasToBeenDoneManually(ActualScreen, savedScreen, this.TestConfiguration.startParameterList[0].displayArea)) //threadWindow Checks if there is a Nex screen if NO close the thread, when YES return; (new Thread Window build in CDisplayScreenWindow.cs)
                                    {

                                        if (!m_FunctionTestControlUnit.areFunctionTestsStartedByBatchFile)
                                        {
                                            bool? response = (new CDisplayScreenWindow(ActualScreen.Screen)).ShowDialog();
                                            if (response == false || response == null)
                                            {
                                                this.failedObjects.Add(new CFailedObject(this.TestConfiguration.startParameterList[0].treeId,
                                                                                             this.m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.startParameterList[0].name));
                                            }
                                            else
                                            {
                                                saveDisplayDataToXML(m_myDisplayData.getDisplayDataString(TestConfiguration.HowToCheckDisplay.ToUpper()));
                                            }
                                        }
                                        else
                                        {
                                            this.failedObjects.Add(new CFailedObject(this.TestConfiguration.startParameterList[0].treeId,
                                                                                m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.startParameterList[0].name));

                                            ActualScreen.highlightAreasToCheck(this.TestConfiguration.startParameterList[0].displayArea);
                                            savedScreen.highlightAreasToCheck(this.TestConfiguration.startParameterList[0].displayArea);
                                            SaveDisplayScreen(ActualScreen, savedScreen);
                                        }

                                    }
                                    // Moves on to watchUntilFunctionEnds with ParameterListIndex
                                    // still 0, as set before startFunction.
                                    this.StepCounter++;
                                }
                                else
                                {
                                    bContinueLoop = false;
                                    this.readDisplayData(this.nextFunctionTestStep, this.TestConfiguration.HowToCheckDisplay);
                                    break;
                                }
                            }
                            else
                            {
                                this.StepCounter++;
                            }
                            break;
                        // The watch phase cycles through the monitoring items that have an active
                        // value. It ends when the last watch reports the function inactive, or at
                        // once when the configuration has no active values (ActiveValuesExists
                        // false).
                        case myStepCounterEnum.watchUntilFunctionEnds: //Anzeigen
                            if (this.TestConfiguration.monitoringParameterList.Count > 0)
                            {
                                // Read as (a watch has run and the function is no longer active)
                                // or no active values exist; && binds before ||, so the null check
                                // guards only the first part.
                                if (this.ProofWatchParameterUntilFunctionEnds != null && !this.ProofWatchParameterUntilFunctionEnds.functionStillActive
                                    || !this.TestConfiguration.ActiveValuesExists)
                                {
                                    // Leaving the watch: the phase becomes
                                    // compareValuestoExpectedValues and item 0 is compared here
                                    // directly, the same way the end of configure handles
                                    // pre-value item 0.
                                    StepCounter++;
                                    ParameterListIndex = 0;
                                    if (((CMonitoringParameterItem)this.TestConfiguration.monitoringParameterList[ParameterListIndex]).expectedValues[0] != "")
                                    {
                                        bContinueLoop = false;
                                        this.compareWatchParameterValueWithExpectedValue(nextFunctionTestStep);
                                        break; //break while, return
                                    }
                                    this.ParameterListIndex++;
                                }
                                else //proofWatchParamters
                                {
                                    // Round robin: the index moves first and wraps, so with three
                                    // items and index 0 the watches go to items 1, 2, 0, 1 and so
                                    // on. Items without an active value are passed over inside
                                    // this loop without I/O.
                                    this.ParameterListIndex++;
                                    if (this.ParameterListIndex >= this.TestConfiguration.monitoringParameterList.Count)
                                    {
                                        this.ParameterListIndex = 0;
                                    }

                                    if (((CMonitoringParameterItem)this.TestConfiguration.monitoringParameterList[ParameterListIndex]).activeValues[0] != "")
                                    {
                                        // The step object is kept in
                                        // ProofWatchParameterUntilFunctionEnds so the next pass
                                        // can read functionStillActive from it.
                                        this.proofwatchParameterActiveValue(this.nextFunctionTestStep);
                                        bContinueLoop = false;
                                        break; //break while, return;
                                    }
                                }
                            }
                            else
                            {//save tro 
                                // Without monitoring items the run ends here: the device file is
                                // saved if configured, and the disconnect is started.
                                bContinueLoop = false;
                                if (this.TestConfiguration.saveTroFile)
                                {
                                    this.appRemoteControl.beginReadCompleteDevice(CAsyncCommResult.wrap(this.SaveFile), null);
                                }
                                // disconnect from device
                                this.appRemoteControl.beginDisconnectFromDevice(m_guid, CAsyncCommResult.wrap(this.disconnectEnd), true );
                                break;
                            }
                            break;
                        case myStepCounterEnum.compareValuestoExpectedValues:
                            // Each item gets up to two passes. First comes its display check if
                            // enabled: the phase moves to checkDisplayAfterTestRun with the index
                            // unchanged and then comes back. Then comes its expected-value
                            // comparison, which advances the index.
                            if (this.ParameterListIndex < this.TestConfiguration.monitoringParameterList.Count)
                            {
                                // m_bDisplayIsChecked is reset once the current item moves on, so
                                // each monitoring item gets its own display check.
                                if (!this.m_bDisplayIsChecked && this.TestConfiguration.monitoringParameterList[ParameterListIndex].isDisplayCheckEnabled  && TestConfiguration.DisplayTestsActivated)
                                {
                                    this.m_bDisplayIsChecked = true;
                                    // Records table and row so an accepted display is written to
                                    // the Watch_Param row at the item's list position, not at an
                                    // actualRowInXML value as for configuration and start items.
                                    this.m_actualTable = "Watch_Param";
                                    this.m_actualRow = this.ParameterListIndex;
                                    StepCounter++;
                                }
                                else if (((CMonitoringParameterItem)this.TestConfiguration.monitoringParameterList[ParameterListIndex]).expectedValues[0] != "")
                                {
                                    this.m_bDisplayIsChecked = false;
                                    this.compareWatchParameterValueWithExpectedValue(nextFunctionTestStep);
                                    bContinueLoop = false;
                                    break; // break while, return;
                                }
                                else
                                {
                                    //ParameterlistIndex zurick setzen und next schritt. 
                                    this.m_bDisplayIsChecked = false;
                                    this.ParameterListIndex++;
                                }
                            }
                            else
                            {//save tro 
                                // Reached only when failedObjects is empty, because with failures
                                // and no items left the failure path at the top of the loop is
                                // taken first; the success text set by the owner becomes the
                                // result text.
                                if (this.failedObjects.Count == 0)
                                {
                                    this.TestConfiguration.FunctionTestXML.TestResultOnSuccess = this.TestResultOnSuccess;
                                    this.TestConfiguration.FunctionTestXML.setNewStatus(CFunctionTestXML.MyTestStatus.Success);
                                    this.TestConfiguration.FunctionTestXML.errorText = this.TestResultOnSuccess;
                                }
                                bContinueLoop = false;
                                if (this.TestConfiguration.saveTroFile)
                                {
                                    this.appRemoteControl.beginReadCompleteDevice(CAsyncCommResult.wrap(this.SaveFile), null);
                                }
                                //read Datalogger data if desired
                                if (TestConfiguration.saveDataLoggerData)
                                {
                                    // The data logger read starts the disconnect when it finishes,
                                    // so the disconnect below is skipped on this path.
                                    readDataLoggerData();
                                    break;
                                }
                                
                                // disconnect from device
                                appRemoteControl.beginDisconnectFromDevice(m_guid, CAsyncCommResult.wrap(disconnectEnd), true);
                                break;
                            }
                            break;
                        case myStepCounterEnum.checkDisplayAfterTestRun:
                            // Same read-then-compare sequence for the current monitoring item.
                            // Afterwards the phase steps back to compareValuestoExpectedValues
                            // with the index unchanged, where the set m_bDisplayIsChecked sends
                            // the item on to its value comparison.
                            if (m_myDisplayData.isDisplayDataActual)
                            {
                                m_myDisplayData.isDisplayDataActual = false;

                                var strExpectedDisplayData = "";
                                for (var i = 0; i < TestConfiguration.monitoringParameterList[ParameterListIndex].displayData.Count(); i++)
                                {
                                    strExpectedDisplayData += TestConfiguration.monitoringParameterList[ParameterListIndex].displayData[i];
                                }
                                CWriteableBitmapWithPixelsSavedInArray ActualScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsListOfByteArrays(this.m_myDisplayData.DisplayData);
                                CWriteableBitmapWithPixelsSavedInArray savedScreen = CConvertByteArrayToWiteableBitmapWithPixels.FlexPosBytesAsByteArray(CHexEncoding.getBytes(strExpectedDisplayData));
                                if (DisplayCheckHasToBeenDoneManually(ActualScreen, savedScreen, TestConfiguration.monitoringParameterList[ParameterListIndex].displayArea)) //threadWindow Checks if there is a Nex screen if NO close the thread, when YES return; (new Thread Window build in CDisplayScreenWindow.cs)
                                {
                                    if (!m_FunctionTestControlUnit.areFunctionTestsStartedByBatchFile)
                                    {
                                        bool? response = (new CDisplayScreenWindow(ActualScreen.Screen)).ShowDialog();
                                        if (response == false || response == null)
                                        {
                                            this.failedObjects.Add(new CFailedObject(this.TestConfiguration.monitoringParameterList[ParameterListIndex].treeId,
                                                                                         this.m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.startParameterList[0].name));
                                        }
                                        else
                                        {
                                            saveDisplayDataToXML(m_myDisplayData.getDisplayDataString(TestConfiguration.HowToCheckDisplay.ToUpper()));
                                        }
                                    } else
                                    {
                                        this.failedObjects.Add(new CFailedObject(this.TestConfiguration.monitoringParameterList[ParameterListIndex].treeId,
                                                                                        m_FunctionTestControlUnit.RM.getString("strDispErrAft") + this.TestConfiguration.startParameterList[0].name));

                                        ActualScreen.highlightAreasToCheck(this.TestConfiguration.monitoringParameterList[ParameterListIndex].displayArea);
                                        savedScreen.highlightAreasToCheck(this.TestConfiguration.monitoringParameterList[ParameterListIndex].displayArea);
                                        SaveDisplayScreen(ActualScreen, savedScreen);
                                    }



                                }
                                this.StepCounter--;
                            }
                            else
                            {
                                bContinueLoop = false;
                                this.readDisplayData(this.nextFunctionTestStep, this.TestConfiguration.HowToCheckDisplay);
                                break;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback of the full device read: saves the read data as a .tro file in a
        /// TestLogs folder under the user's documents folder, named after the test file.
        /// </summary>
        private void SaveFile(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            DateTime datetime = System.DateTime.Now;
            string nYear = Convert.ToString(datetime.Year);
            string nMonth = Convert.ToString(datetime.Month);
            string nDay = Convert.ToString(datetime.Day);
            string nHour = Convert.ToString(datetime.Hour);
            string nMin = Convert.ToString(datetime.Minute);
            string nSec = Convert.ToString(datetime.Second);
            string strDeviceName = database.currentTreeTable.rootNode.treeItemDirectory.name;

            appRemoteControl.fileName =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", TestConfiguration.TestFileName + ".tro");    // Wenn hier nicht ein Name vergeben wird, so wird nachher nicht gespeichert, auch wenn im appRemoteControl.saveFile ein Name gesetzt wird...

            // If that name is taken, the date and time parts are appended without padding; for
            // instance hour 9, minute 5 and second 7 add "957" at the end.
            if (System.IO.File.Exists(appRemoteControl.fileName))
            {
                appRemoteControl.fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", TestConfiguration.TestFileName + nYear + nMonth + nDay + nHour + nMin + nSec + ".tro");
            }

            // consistentDataSet is true only for the duration of the save call.
            appRemoteControl.projectData.consistentDataSet = true;
            appRemoteControl.saveFile((IBaseDirectoryTreeNode)database.currentTreeTable.rootNode);// rootNode
            appRemoteControl.projectData.consistentDataSet = false;

        }
        

        /// <summary>
        /// Returns true when the two screens differ in the checked region, which the callers treat
        /// as a case for a manual decision or, in batch runs, a failure. A single empty area entry
        /// means the whole screen: a size difference or any differing pixel counts. Otherwise the
        /// first entry containing ".." decides: a valid range is compared four pixels per position,
        /// and an invalid one records a failure and returns false. Entries without ".." are passed
        /// over, and when none has one the result is true.
        /// </summary>
        private bool DisplayCheckHasToBeenDoneManually(CWriteableBitmapWithPixelsSavedInArray a_OldScreen, CWriteableBitmapWithPixelsSavedInArray a_ActualScreen, List<string> a_AreasToCheck)
        {
            //if Arealist is 0 assume ne screen area has to be compared, return TTRUE if Content differes

            //The AreaList can be set as follows: 12 36, first position where something hast to be compared, afterwards the last position where something has to be displayed./ 0, The region has to check.

            int Start;
            int End;
            if (a_AreasToCheck.Count() == 1 && a_AreasToCheck[0] == "")
            {
                if (a_OldScreen.Screen.PixelWidth != a_ActualScreen.Screen.PixelWidth || a_OldScreen.Screen.PixelHeight != a_ActualScreen.Screen.PixelHeight) { return true; };

                // Runs only after the sizes matched; the loop bound comes from the second
                // argument, which the callers fill with the expected screen.
                for (int i = 0; i < a_ActualScreen.ScreenPixels.Count(); i++)
                {
                    if (a_OldScreen.ScreenPixels[i] != a_ActualScreen.ScreenPixels[i])
                    {
                        return true;
                    }
                }
                return false;
            }
            else {
                Start = 0;
                End = 0;

                

                for (int i = 0; i < a_AreasToCheck.Count(); i++)
                {
                    if (a_AreasToCheck[i].Contains(".."))
                    {
                        var temp = a_AreasToCheck[i].Split(new string[] { ".." }, StringSplitOptions.None);
                        // An area "a..b" covers pixel indices a*4+1 through b*4+4. For example,
                        // "12..36" checks indices 49 to 148. The bound keeps index End*4+4
                        // inside the pixel array.
                        if (temp.Count() == 2 && int.TryParse(temp[0], out Start) && int.TryParse(temp[1], out End) && Start >= 0 && Start <= End && End*4 + 4 < a_ActualScreen.ScreenPixels.Count())
                        { 
                            for (int j = Start;j <= End; j++)
                            {
                                for(int y = 1; y <= 4; y++)
                                {
                                    if (a_OldScreen.ScreenPixels[(j*4) + y] != a_ActualScreen.ScreenPixels[(j*4) + y])
                                    {
                                        return true;
                                    }
                                }
                                
                            }
                            // The result of the first valid range is returned; later entries are
                            // not compared.
                            return false;
                        }
                        else
                        {
                            // Picks the message: an end position past the pixel array gets
                            // strCheckDispArea, any other rejected entry (wrong format, unparsable
                            // or reversed numbers) gets strIncEntryInDisp. TryParse sets its out
                            // value to 0 on failure, and End stays 0 when the split does not give
                            // two parts.
                            if (End * 4 + 4 >= a_ActualScreen.ScreenPixels.Count())
                            {
                                failedObjects.Add(new CFailedObject(TestConfiguration.configurationList[ParameterListIndex].treeId, m_FunctionTestControlUnit.RM.getString("strCheckDispArea")));
                            }
                            else
                            {
                                failedObjects.Add(new CFailedObject(TestConfiguration.configurationList[ParameterListIndex].treeId, m_FunctionTestControlUnit.RM.getString("strIncEntryInDisp")));
                            }
                            return false;
                        }
                    }
                }

                // No entry contained "..", so the screens count as different.
                return true;
            }

        }

        /// <summary>
        /// Liest entweder über SSP oder SPI die Displaydaten aus
        /// </summary>
        /// <param name="a_Callback"></param>
        /// <param name="a_strHowToGetDisplayData"></param>
        private void readDisplayData(Action a_Callback, string a_strHowToGetDisplayData)
        {
            if (a_strHowToGetDisplayData == "SSP")
            {
                // These are the SSP addresses read to get the display content.
                // A failed read is recorded, so the callback ends the test instead of reading again.
                this.m_myDisplayData.getDisplayDataViaSSP(a_Callback, new List<int> { 173, 174, 175, 176, 177, 178, 179, 180 },
                    () => this.failedObjects.Add(new CFailedObject(0, m_FunctionTestControlUnit.RM.getString("strErrOpenInSSP"))));
            }
            else if (a_strHowToGetDisplayData == "SPI")//another Else if for other Display types, like tV3
            {
                // A failed read is recorded, so the callback ends the test instead of reading again.
                if (!this.m_myDisplayData.getDisplayDataViaSPI(a_Callback))
                {
                    this.failedObjects.Add(new CFailedObject(0, m_FunctionTestControlUnit.RM.getString("strComPortErr") + TestConfiguration.DisplayComPort + m_FunctionTestControlUnit.RM.getString("strDisplayTest")));
                    a_Callback();
                }
            }
        }

        /// <summary>
        /// Starts the function test step for the first start item. Table and row are recorded
        /// first, so message box answers and accepted display data go to that item's Start_Param
        /// row.
        /// </summary>
        private void startFunction(Action a_Callback)
        {
            CStartParameterItem TestConfigParameter = (CStartParameterItem)TestConfiguration.startParameterList[0];
            IBaseTreeNode parameterTreeNode = this.database.currentTreeTable.nodeDictionary[TestConfigParameter.treeId];
            m_actualRow = TestConfigParameter.actualRowInXML;
            this.m_actualTable = "Start_Param";

            if (TestConfigParameter.messageBoxData != null)
            {
                this.m_actualTable = "Start_Param";

                m_MessageBoxData = CMessageBoxData.parse(TestConfigParameter.messageBoxData);
                this.setThisForMessageBoxProvider(this.m_MessageBoxData);
            }
            // The node used is the last visible and writable tree node of the item's parameter;
            // when none qualifies, the node given by the item's treeId is kept.
            var tempItem = database.currentParameterTable.parameters[TestConfigParameter.itemId];
            var TempnodeList = database.currentTreeTable.getParameterTreeNodes(tempItem);

            foreach (var item in TempnodeList)
            {
                if (item.isItemVisible && item.isItemWriteable)
                {
                    parameterTreeNode = item;
                }
            }

            CStartFunctionTestStep Start_FunctionTestStep = new CStartFunctionTestStep(this, parameterTreeNode, TestConfigParameter);
            Start_FunctionTestStep.run(a_Callback);

        }

        /// <summary>
        /// Reads the data logger node given by dataLoggerId from the device; saveDataLoggerData
        /// continues when the read completes.
        /// </summary>
        private void readDataLoggerData()
        {
            appRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { database.currentTreeTable.nodeDictionary[TestConfiguration.dataLoggerId] }, true, true, false, true, CAsyncCommResult.wrap(saveDataLoggerData), "");
        }

        /// <summary>
        /// Finishes a run that keeps data logger data: optionally sets the axis ranges, exports the
        /// logger contents into DataloggerData, renders the chart to a PNG, optionally writes the
        /// data as XML, then starts the disconnect, which both callers of readDataLoggerData rely
        /// on.
        /// </summary>
        private void saveDataLoggerData(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {

            // Setze max/min der y-Achse
            if (TestConfiguration.DataLoggerYAxis != null && TestConfiguration.DataLoggerYAxis.Count() == 3)
            {
                // An axis setting is used only with exactly three entries, read as minimum,
                // maximum and tick count; a value that does not convert throws, and then the
                // command for that axis is not sent.
                try
                {
                    // The first command argument selects the axis: true for the Y axis here, false
                    // for the X axis below.
                    bool y1axis = true;
                    int min = Convert.ToInt32(TestConfiguration.DataLoggerYAxis[0]);
                    int max = Convert.ToInt32(TestConfiguration.DataLoggerYAxis[1]);
                    int numberOfTicks = Convert.ToInt32(TestConfiguration.DataLoggerYAxis[2]);
                    appRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", new Object[] { y1axis, min, max, numberOfTicks });
                }
                catch
                {
                    // tue nichts
                }
            }
            // Setze max/min der x-Achse
            if (TestConfiguration.DataLoggerXAxis != null && TestConfiguration.DataLoggerXAxis.Count() == 3)
            {
                try
                {
                    bool y1axis = false;
                    int min = Convert.ToInt32(TestConfiguration.DataLoggerXAxis[0]);
                    int max = Convert.ToInt32(TestConfiguration.DataLoggerXAxis[1]);
                    int numberOfTicks = Convert.ToInt32(TestConfiguration.DataLoggerXAxis[2]);
                    appRemoteControl.executeCommand("Datalogger.SetAxeCurrentRange", new Object[] { y1axis, min, max, numberOfTicks });
                }
                catch
                {
                    // tue nichts
                }
            }


            // The logger directory node's data is exported into the configuration's data set,
            // which the XML save below writes out.
            CTV4Directory tv4Directory = ((CTV4Directory)database.currentTreeTable.nodeDictionary[TestConfiguration.dataLoggerId].treeItemDirectory);
            tv4Directory.sif.exportToDataSet(TestConfiguration.DataloggerData);

            DrawingVisual drawingvisual = new DrawingVisual();
            DrawingContext drawcontxt = drawingvisual.RenderOpen();

            // The chart is drawn into a fixed 1200 by 800 area and rendered at 96 dpi, so the PNG
            // is 1200 by 800 pixels.
            Rect chartRect = new Rect(new Point(0, 0), new Size(1200, 800));

            ((CWPF_SIFWrapper)tv4Directory.sifGUI).print(drawcontxt, chartRect);

            drawcontxt.Close();
            System.Windows.Media.Imaging.RenderTargetBitmap bmp = new System.Windows.Media.Imaging.RenderTargetBitmap((int)chartRect.Width, (int)chartRect.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(drawingvisual);
            var pngEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            pngEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));

            DateTime timenow = System.DateTime.Now;
            // The timestamp uses two-digit year, month and day, an unpadded hour (H), minutes,
            // seconds and up to two fraction digits with trailing zeros dropped (FF), so its
            // length varies; it prefixes both file names below.
            String timestamp = System.DateTime.Now.ToString("yyMMddHmmssFF");

            if (m_FunctionTestControlUnit.saveDataLoggerAsXML)
            {
                string strLastSafedDataLogger = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", timestamp + TestConfiguration.TestFileName + ".xml");
                int a = 0;

                // Existing files are not overwritten: a counter in parentheses is added until a
                // free name is found, first (1), then (2) and so on.
                while (File.Exists(strLastSafedDataLogger))
                {
                    a++;
                    strLastSafedDataLogger = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", timestamp + TestConfiguration.TestFileName + "(" + Convert.ToString(a) + ").xml");
                }

                TestConfiguration.DataloggerData.saveXml(strLastSafedDataLogger);
            }

            // The picture path is stored in the configuration and updated by the loop below until
            // it names a free file.
            TestConfiguration.DataloggerPicFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", timestamp + "DataPic.png");

            int b = 0;

            while (File.Exists(TestConfiguration.DataloggerPicFile))
            {
                b++;
                TestConfiguration.DataloggerPicFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TestLogs", timestamp + "DataPic(" + Convert.ToString(b) + ").png");
            }


            using (System.IO.Stream stm = System.IO.File.Create(TestConfiguration.DataloggerPicFile))
            {
                pngEncoder.Save(stm);
            }


            // disconnect from device
            appRemoteControl.beginDisconnectFromDevice(m_guid, CAsyncCommResult.wrap(disconnectEnd), true);
        }


        /// <summary>
        /// StartTest after every variable has been set
        /// parameterXML as used in automatic test procedure
        /// </summary>
        public void startFunctionTest()
        {
            // initFunctionTest only starts the connection; the test itself goes on in callbacks,
            // so this returns while the run is still in progress.
            initFunctionTest();
            TestConfiguration.FunctionTestXML.setTestStartDateTime();
        }


        /// <summary>
        /// Resets the per-run state and starts the connection; connectEnd then runs the first step.
        /// failedObjects and m_failedScreens are not cleared here.
        /// </summary>
        private void initFunctionTest()
        {
            TestConfiguration.FunctionTestXML.errorText = "";

            this.ParameterListIndex = 0;
            // A run repeated on the same loaded test starts its watch timeouts afresh.
            foreach (CMonitoringParameterItem l_watchItem in TestConfiguration.monitoringParameterList)
            {
                l_watchItem.firstTimeProofed = DateTime.MinValue;
            }
            this.StepCounter = myStepCounterEnum.configure;
            this.m_bDisplayIsChecked = false;
            this.isTestActive = true;
            this.appRemoteControl.beginConnectToDevice(this.m_guid, CAsyncCommResult.wrap(this.connectEnd), false, true); //next functiontest step startet in der Rückruffunktion connect end
        }

        /// <summary>
        /// not at every Testbed, no standard beginProductionTesting/getFunctionTestViaSPI-Functions
        /// after setting the parameter, view4 completeData needs to get updatet.and
        /// after updatin Data in what so ever WPF, the completeDatat will be read from the Device.
        /// which result in. interface consistetn with database, reading complete device
        /// Checking set value is in rückruffunktion beginReadCompleteDevice
        /// </summary>
        /// <param name="a_Callback"></param>
        private void setConfigurationParameter(Action a_Callback)
        {
            // Works on the configuration item at ParameterListIndex; the caller moves the index or
            // the phase only after this returns.
            CConfigurationParameterItem TestConfigParameter = (CConfigurationParameterItem)TestConfiguration.configurationList[ParameterListIndex];
            m_actualRow = TestConfigParameter.actualRowInXML;
            this.m_actualTable = "Configure_Param";


            // Only items with message box data install the automatic provider;
            // nextFunctionTestStep removes it again at its next entry.
            if (TestConfigParameter.messageBoxData != null)
            {
                this.m_actualTable = "Configure_Param";

                m_MessageBoxData = CMessageBoxData.parse(TestConfigParameter.messageBoxData);
                this.setThisForMessageBoxProvider(this.m_MessageBoxData);
            }

            IBaseTreeNode parameterTreeNode = database.currentTreeTable.nodeDictionary[TestConfiguration.configurationList[ParameterListIndex].treeId];
            CConfigureValueTestStep Config_FunctionTestStep = new CConfigureValueTestStep(this, parameterTreeNode, (CConfigurationParameterItem)TestConfiguration.configurationList[ParameterListIndex]);
            Config_FunctionTestStep.run(a_Callback);
        }

        /// <summary>
        /// Monitor a_imode3value until a_treenode.teil7.fromam.preMPh.inactive.status0 = false.
        /// Res. look if activevalue has changedat least once.
        /// </summary>
        /// <param name="a_Callback"></param>
        private void proofwatchParameterActiveValue(Action a_Callback)
        {
            IBaseTreeNode parameterTreeNode = database.currentTreeTable.nodeDictionary[
                  TestConfiguration.monitoringParameterList[ParameterListIndex].treeId];
            ProofWatchParameterUntilFunctionEnds = new CProofWatchParameterTestStep(this, parameterTreeNode, (CMonitoringParameterItem)TestConfiguration.monitoringParameterList[ParameterListIndex]);
            ProofWatchParameterUntilFunctionEnds.run(a_Callback);


        }

        private void proofWatchParametersPreValues(Action a_Callback)
        {
            IBaseTreeNode parameterTreeNode = database.currentTreeTable.nodeDictionary[
                   TestConfiguration.monitoringParameterList[ParameterListIndex].treeId];
            CProofWatchParameterTestStep proofWatchParameters = new CProofWatchParameterTestStep(this, parameterTreeNode, (CMonitoringParameterItem)TestConfiguration.monitoringParameterList[ParameterListIndex]);
            proofWatchParameters.proofPreValue(a_Callback);
            // The callers leave the loop right after calling this and do not move the index
            // themselves, so this increment is what makes the next pass look at the following
            // item.
            this.ParameterListIndex++; //nessesary in this loop; dont know why.
        }


        /// <summary>
        /// proof_Values
        /// monitor the Test Conf on Values in two predefined strings ProofMonitorValue for example: gt. 0, lt 100
        /// </summary>
        /// <param name="a_Callback"></param>
        private void compareWatchParameterValueWithExpectedValue(Action a_Callback)
        {
            IBaseTreeNode parameterTreeNode = database.currentTreeTable.nodeDictionary[TestConfiguration.monitoringParameterList[ParameterListIndex].treeId];
            CProofWatchParameterTestStep proofWatchParameters = new CProofWatchParameterTestStep(this, parameterTreeNode, (CMonitoringParameterItem)TestConfiguration.monitoringParameterList[ParameterListIndex]);
            proofWatchParameters.proofExpectedValue(a_Callback);
            // Same reason as in proofWatchParametersPreValues: the compare phase and the watch
            // exit leave the loop without advancing the index.
            this.ParameterListIndex++; //nessesary in this loop; dont know why.
        }
        


        /// <summary>
        /// Hier werden die Screens im deafultOrderedlist gespeicher
        /// Als Anhaltspunkt welchen Screen eine Symptomatik beinhaltet. istdie ID des parameters die im Anschluss
        /// eine Anzeigespalte in den Protokollen anlegt. 
        /// </summary>
        /// <param name="a_actualScreen"></param>
        /// <param name="a_savedScreen"></param>
        private void SaveDisplayScreen(CWriteableBitmapWithPixelsSavedInArray a_actualScreen, CWriteableBitmapWithPixelsSavedInArray a_savedScreen)
        {


            // Replaces any earlier pair, so only the last mismatch of a run reaches the failure
            // report; the test file name without extension labels it.
            this.m_failedScreens = new CFailedDisplayObject();
            this.m_failedScreens.m_ActualScreen = a_actualScreen;
            this.m_failedScreens.m_SavedScreen = a_savedScreen;
            this.m_failedScreens.TestFileName = System.IO.Path.GetFileNameWithoutExtension(TestConfiguration.filePathName);
        }

        /// <summary>
        /// Keeps the node in parameterTreeNode so the completion callback can read its value;
        /// a_Callback goes along as the read's tag, but the completion callback calls
        /// nextFunctionTestStep directly.
        /// </summary>
        private void  ReadConfigCrossReferenceParameter(IBaseTreeNode a_Treenode, Action a_Callback)
        {            
            parameterTreeNode = a_Treenode;
            appRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { this.parameterTreeNode }, false, false, false, true, CAsyncCommResult.wrap(this.ReadCrossReferenceParameterEnd),a_Callback);
        }

        private void ReadCrossReferenceParameterEnd(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            ((CConfigurationParameterItem)this.TestConfiguration.configurationList[this.ParameterListIndex]).crossReferenceParameterValue =
                this.parameterTreeNode.treeItemParameter.Value;  
            nextFunctionTestStep();
        }



        /// <summary>
        /// Verbindung trennen
        /// </summary>
        /// <param name="a_result"></param>
        private void disconnectEnd(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            TestConfiguration.FunctionTestXML.setTestEndDateTime();
            this.isTestActive = false; //has to be set as last operation within this class
            this.m_FunctionTestControlUnit.MultipleFunctionTestsControlUnit(); //has to be after setting isTestActive = false, as the message box might change isTestActive
        }

        /// <summary>
        /// Verbindung wird aufgebaut
        /// </summary>
        /// <param name="a_result"></param>
        private void connectEnd(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // Any nonzero result counts as a failed connection. The failure with ID 0 makes the
            // following nextFunctionTestStep take the failure path, which also starts a
            // disconnect.
            if (a_result != 0)  //CHeck in xml syntax OPCstdcConnectionFailed = 2,
            {
                this.isTestActive = false; //has to be set as last operation within this class
                this.failedObjects.Add(new CFailedObject(0, this.m_FunctionTestControlUnit.RM.getString("strNotConnct")));

                MessageBox.Show(this.m_FunctionTestControlUnit.RM.getString("strNotConnct"));
                TestConfiguration.FunctionTestXML.setTestEndDateTime();
            }
            nextFunctionTestStep();
        }




        //Anzahl der möglichen Testphasen
        enum myStepCounterEnum
        {
            /// <summary>
            /// The order matters: nextFunctionTestStep moves between phases with ++, -- and += 2.
            /// For example, configure + 2 is proofPreValue_startFunction and
            /// checkDisplayAfterTestRun - 1 is compareValuestoExpectedValues, so adding or
            /// reordering members changes those transitions.
            /// </summary>
            configure,
            verifyDisplayAfterConfigurationChanged,
            proofPreValue_startFunction,
            verifyDisplayAfterFunctionStart,
            watchUntilFunctionEnds,
            compareValuestoExpectedValues,
            checkDisplayAfterTestRun
        }

        /// <summary>
        /// Current phase; moved only by nextFunctionTestStep and set back to configure by
        /// initFunctionTest.
        /// </summary>
        private myStepCounterEnum StepCounter { get; set; }
        /// <summary>
        /// Position in the list the current phase walks, configurationList or
        /// monitoringParameterList; changed by nextFunctionTestStep and by the methods that start
        /// pre-value and expected-value checks.
        /// </summary>
        private int ParameterListIndex { get; set; }

        /// <summary>
        /// Provider found in the database before the automatic one was installed; restored by
        /// removeThisAsMessageBoxProvider.
        /// </summary>
        private IMessageBoxProvider m_defaultProvider;
        /// <summary>
        /// Parsed message box data of the current step, written back to the XML file when the
        /// automatic provider reports a change.
        /// </summary>
        private CMessageBoxData m_MessageBoxData;
        /// <summary>
        /// Table (Configure_Param, Start_Param or Watch_Param) and row in the test XML file that
        /// the current step's write-backs go to.
        /// </summary>
        private string m_actualTable;
        private int m_actualRow;


         /// <summary>
         /// True while the current monitoring item has had its display check but not yet its value
         /// comparison.
         /// </summary>
         private bool m_bDisplayIsChecked = false;
        
         /// <summary>
         /// Display reader; null when display tests are off, the mode is neither SPI nor SSP, or
         /// opening the port threw.
         /// </summary>
         private CDisplayData m_myDisplayData;

        /// <summary>
        /// Failures of the current run; any entry switches nextFunctionTestStep to the failure
        /// report.
        /// </summary>
        public List<CFailedObject> failedObjects { get; private set; } = null;

        /// <summary>
        /// Result text used when the run passes; set from outside and empty by default.
        /// </summary>
        public String TestResultOnSuccess { get; set; } = "";


        /// <summary>
        /// Last mismatching screen pair recorded in batch mode; handed to the control unit in the
        /// failure report.
        /// </summary>
        private CFailedDisplayObject m_failedScreens;


    }
}
