/*
 * Runs a range test on device parameters. For each entry it writes the midpoint, writes the
 * minimum and reads it back, writes the maximum and reads it back, then writes one step below the
 * minimum and one step above the maximum and expects both of those writes to be rejected. Control
 * moves asynchronously: each begin* request passes communicationDone as its callback, and on
 * success that callback posts nextStep, which calls currentParameterTestStep for the current
 * entry. A problem with one parameter stores a German result text in testResult and moves on
 * through switchToNextParameter. A failed or user-aborted request shows a message box and ends the
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
    class CRangesTest : CBaseTest
    {
        /// <summary>
        /// Outer state. ConnectToDevice runs once, TestParameters repeats until every working entry
        /// is done, and Finish makes nextStep do nothing.
        /// </summary>
        enum TTestStep
        {
            ConnectToDevice = 0,
            TestParameters,
            Finish
        }

        /// <summary>
        /// Each value names the request started when currentParameterTestStep runs in that state.
        /// The outcome of that request is checked at the start of the following state, so
        /// WriteMaxValues is where the read-back minimum is compared.
        /// </summary>
        enum TParameterTestStep
        {
            WriteInitValues = 0,
            WriteMinValues,
            VerifyMinValues,
            WriteMaxValues,
            VerifyMaxValues,
            WriteOutOfRangeMin,
            WriteOutOfRangeMax,
            Finish
         }


        private TTestStep m_testStep;
        private TParameterTestStep m_currentParameterTestStep;
        /// <summary>
        /// Index into m_workingEntries. When it equals Count, nextStep disconnects and finishes.
        /// </summary>
        private int m_nCurrentParameter;
        /// <summary>
        /// The same id is passed to beginConnectToDevice and to beginDisconnectFromDevice.
        /// </summary>
        private Guid m_guid = Guid.NewGuid();
        /// <summary>
        /// Only the entries that pass the filter in execute, in tree order, indexed by
        /// m_nCurrentParameter.
        /// </summary>
        private List<CTreeNodeTestEntry> m_workingEntries = new List<CTreeNodeTestEntry>();

        public CRangesTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database)
            : base(a_treeNodeList, a_database)
        {
        }

        /// <summary>
        /// Resets both state machines to their first steps, selects the testable entries, marks
        /// every other entry "Nicht testbar.", then starts the chain by connecting.
        /// </summary>
        public override void execute()
        {
            m_testStep = TTestStep.ConnectToDevice;
            m_nCurrentParameter = 0;
            m_currentParameterTestStep = TParameterTestStep.WriteInitValues;

            foreach (CTreeNodeTestEntry treeNodeEntry in m_treeNodeList)
                if (treeNodeEntry.treeNode.isItemReadable && treeNodeEntry.treeNode.isItemWriteable && treeNodeEntry.treeNode.treeItemParameter is IBaseValueParameter
                    && treeNodeEntry.treeNode.treeItemParameter.executeFlag == false && treeNodeEntry.treeNode.treeItemParameter.actionFlag == false)
                {
                    m_workingEntries.Add(treeNodeEntry);
                    treeNodeEntry.treeNode.treeItemParameter.errorMessage = null;
                    // The source is set to Settings here and in resetTreeNode so that
                    // checkCommunicationError can tell whether a request changed it to
                    // RemoteSettings.
                    treeNodeEntry.testResult = "Warten...";
                    ((ITV4Parameter)treeNodeEntry.treeNode.treeItemParameter).parameterSource = TParameterDataSource.Settings;
                }
                else
                    treeNodeEntry.testResult = "Nicht testbar.";
            // Returns right after starting the connection, and the rest runs in callbacks. With no
            // working entries, the first TestParameters pass finds Count 0 and disconnects at
            // once.
            nextStep();
        }

        /// <summary>
        /// Shared callback for connect, write and read. Only a_bSuccessful and a_bAbortedByUser are
        /// checked. On failure the message box is shown through invoke and nextStep is not
        /// scheduled, so the test stops at the current entry.
        /// </summary>
        private void communicationDone(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            if ((a_bSuccessful == false) || (a_bAbortedByUser == true))
            {
                m_invokeObject.invoke(new MethodInvoker(delegate() { m_msgProvider.Show("Test abgebrochen.", "Die Parameter konnten nicht gelesen/geschrieben werden. Der Range-Test wird abgebrochen.", "Range-Test", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1); }));
                return;
            }
            // nextStep is posted through beginInvoke rather than called here, so the next request
            // starts after this callback has returned.
            m_invokeObject.beginInvoke(new MethodInvoker(nextStep));
        }

        private void nextStep()
        {
            switch (m_testStep)
            {
                case TTestStep.ConnectToDevice:
                    // The step moves on before the connect request starts, so its callback lands
                    // in TestParameters.
                    m_testStep++;
                    m_applicationRemoteControl.beginConnectToDevice(m_guid, communicationDone, true, null);
                    break;
                case TTestStep.TestParameters:
                    // After the last entry it disconnects without a callback, passes null to
                    // onProgress and moves to Finish.
                    if (m_nCurrentParameter == m_workingEntries.Count)
                    {
                        m_applicationRemoteControl.beginDisconnectFromDevice(m_guid, null, null);
                        onProgress(null);
                        m_testStep++;
                        break;
                    }
                    currentParameterTestStep();
                    break;
                case TTestStep.Finish:
                    break;
                default:
                    throw new Exception("Unknown m_testStep");
            }
        }

        /// <summary>
        /// Each case except WriteInitValues first checks the result of the previous request. It
        /// then resets the node, sets the value for this step and starts a request. The step
        /// counter only advances at the end, after a break. Early returns go through
        /// switchToNextParameter, which resets the step to WriteInitValues.
        /// </summary>
        private void currentParameterTestStep()
        {
            CTreeNodeTestEntry entry = m_workingEntries[m_nCurrentParameter];
            IBaseTreeNode node = entry.treeNode;
            switch (m_currentParameterTestStep)
            {
                case TParameterTestStep.WriteInitValues:
                    resetTreeNode(node);
                    // resetTreeNode has already set Value to the midpoint, e.g. min 0 and max 100
                    // give "50".
                    onProgress(node.treeItemParameter.name + ": " + "Schreiben des Mittelwertes min+(max-min)/2 : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new[] { node }, false, true, false, true, communicationDone, true, null);
                    break;

                case TParameterTestStep.WriteMinValues:
                    if (checkCommunicationError() == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    resetTreeNode(node);
                    node.treeItemParameter.Value = node.treeItemParameter.minValue.ToString(CultureInfo.InvariantCulture);
                    onProgress(node.treeItemParameter.name + ": " + "Schreiben des Min-Wertes : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new[] { node }, false, true, false, true, communicationDone, true, null);
                    break;

                case TParameterTestStep.VerifyMinValues:
                    if (checkCommunicationError() == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    resetTreeNode(node);
                    onProgress(node.treeItemParameter.name + ": " + "Lesen des Min-Wertes zur Kontrolle...");
                    m_applicationRemoteControl.beginReadTreeNodes(new[] { node }, false, true, false, true, communicationDone, null);
                    break;

                case TParameterTestStep.WriteMaxValues:
                    if (checkCommunicationError() == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    // Exact double comparison of the read-back value with minValue. With min 0.5,
                    // a read-back of 0.5 passes and 0.4 fails.
                    if (entry.treeNode.treeItemParameter.doubleValue != entry.treeNode.treeItemParameter.minValue)
                    {
                        entry.testResult = "Fehler: Der Min-Wert wurde von Gerät nicht angenommen oder verändert. (Ist:" + entry.treeNode.treeItemParameter.Value + ", Soll:" + entry.treeNode.treeItemParameter.minValue + ")";
                        switchToNextParameter();
                        return;
                    }
                    resetTreeNode(node);
                    node.treeItemParameter.Value = node.treeItemParameter.maxValue.ToString(CultureInfo.InvariantCulture);
                    onProgress(node.treeItemParameter.name + ": " + "Schreiben des Max-Wertes : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new[] { node }, false, true, false, true, communicationDone, true, null);
                    break;

                case TParameterTestStep.VerifyMaxValues:
                    if (checkCommunicationError() == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    resetTreeNode(node);
                    onProgress(node.treeItemParameter.name + ":" + "Lesen der Max-Werte zur Kontrolle...");
                    m_applicationRemoteControl.beginReadTreeNodes(new[] { node }, false, true, false, true, communicationDone, null);
                    break;

                case TParameterTestStep.WriteOutOfRangeMin:
                    if (checkCommunicationError() == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    if (entry.treeNode.treeItemParameter.doubleValue != entry.treeNode.treeItemParameter.maxValue)
                    {
                        entry.testResult = "Fehler: Der Max-Wert wurde von Gerät nicht angenommen oder verändert. (Ist:" + entry.treeNode.treeItemParameter.Value + ", Soll:" + entry.treeNode.treeItemParameter.maxValue + ")";
                        switchToNextParameter();
                        return;
                    }
                    resetTreeNode(node);
                    try
                    {
                        // Parse or cast failures in the conversion throw here and are turned into
                        // the result text below.
                        node.treeItemParameter.Value = getInvalidMinValue(node);
                    }
                    catch (Exception)
                    {
                        entry.testResult = "Fehler: Es konnte kein Wert <min erzeugt werden (Konvertierungsfuktion liefert vermutlich keinen Float-Wert)";
                        switchToNextParameter();
                        return;
                    }
                    onProgress(node.treeItemParameter.name + ":" + "Schreiben der Werte < min : " + node.treeItemParameter.Value + " ...");
                    // Unlike the in-range writes, both out-of-range writes pass false as the
                    // seventh argument.
                    m_applicationRemoteControl.beginWriteTreeNodes(new[] { node }, false, true, false, true, communicationDone, false, null);
                    break;

                case TParameterTestStep.WriteOutOfRangeMax:
                    // The check is inverted here. An empty errorMessage means the device took the
                    // value below min, which counts as a failure.
                    if (checkNoCommunicationError("Fehler: Es wurde ein zu kleiner Wert geschrieben und dieser Fehler wurde nicht erkannt.") == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    // resetTreeNode clears errorMessage from the rejected min write, so the Finish
                    // check sees only the outcome of this out-of-range write.
                    resetTreeNode(node);
                    try
                    {
                        // Same conversion as for the minimum, but one stepWidth above maxValue.
                        node.treeItemParameter.Value = getInvalidMaxValue(node);
                    }
                    catch (Exception)
                    {
                        entry.testResult = "Fehler: Es konnte kein Wert >max erzeugt werden (Konvertierungsfuktion liefert vermutlich keinen Float-Wert)";
                        switchToNextParameter();
                        return;
                    }
                    onProgress(node.treeItemParameter.name + ":" + "Schreiben der Werte > max : " + node.treeItemParameter.Value + " ...");
                    m_applicationRemoteControl.beginWriteTreeNodes(new[] { node }, false, true, false, true, communicationDone, false, null);
                    break;

                case TParameterTestStep.Finish:
                    // An empty errorMessage after the write above max means it was accepted, which
                    // also counts as a failure.
                    if (checkNoCommunicationError("Fehler: Es wurde ein zu großer Wert geschrieben und dieser Fehler wurde nicht erkannt.") == false)
                    {
                        switchToNextParameter();
                        return;
                    }
                    // "OK" is reached only after all six requests have run and every check has
                    // passed.
                    entry.testResult = "OK";
                    switchToNextParameter();
                    return;

                default:
                    throw new Exception("Unknown m_currentParameterTestStep");
            }
            m_currentParameterTestStep++;
        }

        /// <summary>
        /// Calls nextStep directly, not through beginInvoke. The recursion stays shallow because
        /// WriteInitValues always starts an asynchronous request before returning.
        /// </summary>
        private void switchToNextParameter()
        {
            m_nCurrentParameter++;
            m_currentParameterTestStep = TParameterTestStep.WriteInitValues;
            nextStep();
        }

        /// <summary>
        /// Returns true only when errorMessage is non-empty, meaning the last request reported the
        /// error the test expected. Otherwise it stores a_strErrorMessage as the result.
        /// </summary>
        private bool checkNoCommunicationError(string a_strErrorMessage)
        {
            CTreeNodeTestEntry entry = m_workingEntries[m_nCurrentParameter];
            if (string.IsNullOrEmpty(entry.treeNode.treeItemParameter.errorMessage))
            {
                entry.testResult = a_strErrorMessage;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes only if the last request left no errorMessage and changed parameterSource from
        /// Settings (set by resetTreeNode) to RemoteSettings.
        /// </summary>
        private bool checkCommunicationError()
        {
            CTreeNodeTestEntry entry = m_workingEntries[m_nCurrentParameter];
            if (!string.IsNullOrEmpty(entry.treeNode.treeItemParameter.errorMessage))
            {
                entry.testResult = "Fehler: " + entry.treeNode.treeItemParameter.errorMessage;
                return false;
            }
            if (((ITV4Parameter)entry.treeNode.treeItemParameter).parameterSource != TParameterDataSource.RemoteSettings)
            {
                entry.testResult = "Datenpunkt wurde nicht geschrieben.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Value becomes min+(max-min)/2, formatted with the invariant culture so '.' is the
        /// decimal separator; e.g. min -10 and max 30 give "10". errorMessage is set to "" rather
        /// than null, and both check methods treat the two the same through IsNullOrEmpty.
        /// </summary>
        private void resetTreeNode(IBaseTreeNode a_treeNode)
        {
            a_treeNode.treeItemParameter.Value = (a_treeNode.treeItemParameter.minValue + (a_treeNode.treeItemParameter.maxValue - a_treeNode.treeItemParameter.minValue) / 2).ToString(CultureInfo.InvariantCulture);
            a_treeNode.treeItemParameter.errorMessage = "";
            ((ITV4Parameter)a_treeNode.treeItemParameter).parameterSource = TParameterDataSource.Settings;
        }

        /// <summary>
        /// Converts minValue to its processed form, parses it, subtracts stepWidth and converts the
        /// result back to raw. If both conversions return the value unchanged, min 0 with stepWidth
        /// 1 yields "-1". A result that is not a string, or text that does not parse, throws to the
        /// caller.
        /// </summary>
        private string getInvalidMinValue(IBaseTreeNode a_node)
        {
            string processedValue = (string)a_node.treeItemParameter.getProcessedFromRaw((a_node.treeItemParameter.minValue.ToString(CultureInfo.InvariantCulture)));
            double d = double.Parse(processedValue, CultureInfo.InvariantCulture);
            d -= ((IBaseValueParameter)a_node.treeItemParameter).stepWidth;
            return a_node.treeItemParameter.getRawFromProcessed(d.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Mirror of getInvalidMinValue: adds stepWidth to the processed maxValue. If both
        /// conversions return the value unchanged, max 100 with stepWidth 0.5 yields "100.5".
        /// </summary>
        private string getInvalidMaxValue(IBaseTreeNode a_node)
        {
            string processedValue = (string)a_node.treeItemParameter.getProcessedFromRaw((a_node.treeItemParameter.maxValue.ToString(CultureInfo.InvariantCulture)));
            double d = double.Parse(processedValue, CultureInfo.InvariantCulture);
            d += ((IBaseValueParameter)a_node.treeItemParameter).stepWidth;
            return a_node.treeItemParameter.getRawFromProcessed(d.ToString(CultureInfo.InvariantCulture));
        }
    }
}
