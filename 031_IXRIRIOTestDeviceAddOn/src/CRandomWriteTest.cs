/*
 * Checks that values written to the device persist, by writing seeded random values and reading
 * them back, with an optional power cycle in between. execute keeps only entries that are
 * readable, writable and neither execute nor action parameters, and then starts a three-step state
 * machine in nextStep. Each step ends with an asynchronous write or read, whose callback schedules
 * nextStep on the WPF dispatcher. m_state is incremented after every step, so Write, Verify and
 * Finish run in that order. Entries with communication errors are dropped from m_workingEntries
 * between steps. The Finish step compares the processed value read back with the processed form of
 * the raw value recorded in m_randomValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// Test if values are persisted by writing random values and executing a reset.
    /// </summary>
    internal class CRandomWriteTest : CBaseTest
    {
        #region public methods

        /// <summary>
        /// For a given seed, Random produces the same sequence, so a run with the same seed and
        /// entries writes the same values.
        /// </summary>
        public CRandomWriteTest(int a_nRandomSeed, IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database, bool a_bRestartMessage) : base(a_treeNodeList, a_database)
        {
            m_nRandomSeed = a_nRandomSeed;
            m_rand = new Random(m_nRandomSeed);
            m_bRestartMessage = a_bRestartMessage;
        }

        public override void execute()
        {
            m_state = TState.Write;
            foreach (CTreeNodeTestEntry entry in m_treeNodeList)
            {
                // Parameters that cannot be both written and read back, and execute or action
                // parameters, cannot be checked this way.
                if ((entry.treeNode.isItemReadable) && (entry.treeNode.isItemWriteable) && (!entry.treeNode.treeItemParameter.executeFlag) && (!entry.treeNode.treeItemParameter.actionFlag))
                {
                    m_workingEntries.Add(entry);
                    entry.treeNode.treeItemParameter.errorMessage = null;
                    entry.testResult = "Warten...";
                    ((ITV4Parameter)entry.treeNode.treeItemParameter).parameterSource = TParameterDataSource.Unknown;
                }
                else
                {
                    entry.testResult = "Nicht testbar.";
                }
            }
            // Starts the chain with the Write step; each later step is started by
            // communicationDone.
            nextStep();
        }

        #endregion public methods

        #region private methods

        private void nextStep()
        {
            switch (m_state)
            {
                case TState.Write:
                    // Every working entry gets a random value before failed entries are removed
                    // and the write starts.
                    onProgress("Schreiben von Zufallswerten...");
                    foreach (CTreeNodeTestEntry entry in m_workingEntries)
                    {
                        initRandomParameterRawValue(entry);
                    }
                    removeErrorsFromWorking();
                    // The write completes asynchronously and calls communicationDone, which runs
                    // the next step.
                    m_applicationRemoteControl.beginWriteTreeNodes(getCommuncationTreeNodes(), false, true, true, true, communicationDone, true, null);
                    break;
                case TState.Verify:
                    // Entries whose write reported an error get a failure result and are left out
                    // of the read.
                    checkCommErrors();
                    onProgress("Lesen zur Kontrolle der Zufallswerte...");
                    if (m_bRestartMessage)
                    {
                        // If the user cancels, the method returns before m_state is incremented,
                        // so the test stops in the Verify state and no read is started.
                        if (m_msgProvider.Show("Neustart ausführen.", "Bitte führen Sie einen Geräte-Neustart (Strom aus/an) aus.", "Persistenztest-Test", ProviderMessageBoxButtons.OkCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) != ProviderMessageBoxResultEx.Ok)
                        {
                            onProgress(null);
                            return;
                        }
                    }
                    m_applicationRemoteControl.beginReadTreeNodes(getCommuncationTreeNodes(), false, true, false, true, communicationDone, null);
                    break;
                case TState.Finish:
                    checkCommErrors();
                    foreach (CTreeNodeTestEntry entry in m_workingEntries)
                    {
                        // The comparison uses processed strings on both sides, so a raw value that
                        // the device stores in another but equal form still counts as OK.
                        if (entry.treeNode.treeItemParameter.getProcessed() == (string)entry.treeNode.treeItemParameter.getProcessedFromRaw(m_randomValues[entry]))
                        {
                            entry.testResult = "OK";
                        }
                        else
                        {
                            entry.testResult = "Fehler: Der Wert hat sich verändert bzw. ist nicht gespeichert worden. (Rohwert-Soll: " + m_randomValues[entry] + " Rohwert-Ist: " + entry.treeNode.treeItemParameter.Value + ")";
                        }
                    }
                    onProgress(null);
                    break;
            }
            // Incremented only after a step has started its communication or finished, which moves
            // the next callback on to the following state.
            m_state++;
        }

        /// <summary>
        /// Sets random value to random input parameter.
        /// </summary>
        /// <param name="a_entry">The entry whose parameter gets the random value.</param>
        private void initRandomParameterRawValue(CTreeNodeTestEntry a_entry)
        {
            IBaseTreeNode node = a_entry.treeNode;
            try
            {
                // The type checks are independent, so a parameter implementing several interfaces
                // gets each matching randomization in turn, and the last one wins.
                if (node.treeItemParameter is IBaseValueParameter)
                {
                    initRandomValueParameterRawValue(node.treeItemParameter as IBaseValueParameter);
                }
                if (node.treeItemParameter is IBaseStringParameter)
                {
                    initRandomStringParameterRawValue(node.treeItemParameter as IBaseStringParameter);
                }
                if (node.treeItemParameter is IBaseComboParameter)
                {
                    initRandomComboParameterRawValue(node.treeItemParameter as IBaseComboParameter);
                }

            }
            catch (Exception)
            {
                // Any exception during randomization marks the entry as failed; the current value
                // is still recorded below.
                a_entry.testResult = "Fehler: Es konnte kein zufülliger Wert gesetzt werden.";
            }
            // The recorded raw value is what the Finish step expects to read back later.
            m_randomValues[a_entry] = node.treeItemParameter.Value;
        }

        /// <summary>
        /// Sets a random value for linked table combo parameter.
        /// </summary>
        /// <param name="a_ComboParameter">The parameter to set the random value.</param>
        private void initRandomComboParameterRawValue(IBaseComboParameter a_ComboParameter)
        {
            // Get combo parameter's table.
            IBaseUserTable table = a_ComboParameter.getLinkedTable();
            // The value and name columns locate the parameter's entries in its linked table.
            string strValueColumn = a_ComboParameter.getValueColumn();
            string strNameColumn = a_ComboParameter.getNameColumn();

            // Get value range: All names available for this combo parameter...
            string[] names = table.getCurrentNameColumn(a_ComboParameter.id, strValueColumn, strNameColumn, a_ComboParameter.rangeString);

            // ...choose a random one, skipping empty entries...
            int nIndex = m_rand.Next(names.Length);
            // Null names are skipped by stepping forward with wrap-around: with four names and
            // index 3 null, the index goes to 4 and wraps to 0.
            while (names[nIndex] == null)
            {
                nIndex++;
                if (nIndex >= names.Length)
                {
                    nIndex = 0;
                }
            }
            // ...and set entity appropriately.
            a_ComboParameter.doubleValue = table.getValueForIndex(a_ComboParameter.id, strValueColumn, nIndex);
        }

        /// <summary>
        /// Sets a random value to a string parameter.
        /// </summary>
        /// <param name="a_StringParameter">The string parameter.</param>
        private void initRandomStringParameterRawValue(IBaseStringParameter a_StringParameter)
        {
            // Limit random string length to a max value to speed up test.
            int nv = m_rand.Next(a_StringParameter.maxStringByteLength);
            // Next returns a value below its bound, so the length is from 0 to maxStringByteLength
            // minus 1, capped at 512.
            if (nv > 512) { nv = 512; }
            // Write a random string.
            string strValue = "";
            int nCounter = 0;
            while (nCounter < nv)
            {
                // Randomize one character, try until character is valid.
                char cValue;
                while (true)
                {
                    // Codes are drawn from 0 to 127, and a draw is repeated until the parameter
                    // accepts the character.
                    cValue = (char)m_rand.Next(128);
                    if (a_StringParameter.isCharInRange(cValue))
                        break;
                }
                strValue = strValue + cValue;
                nCounter++;
            }
            // The string goes in through the processed setter, so the parameter does its own
            // conversion to a raw value.
            a_StringParameter.setProcessed(strValue);
        }

        /// <summary>
        /// Sets a random value to value parameter.
        /// </summary>
        /// <param name="a_ValueParameter">The parameter.</param>
        private void initRandomValueParameterRawValue(IBaseValueParameter a_ValueParameter)
        {
            // Recalculate min/max values in case we have adjusted to other devices.
            string MinRawValue = (string)a_ValueParameter.getProcessedFromRaw(a_ValueParameter.minValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Both limits are converted with the invariant culture, so the decimal point survives
            // the parse below.
            string MaxRawValue = (string)a_ValueParameter.getProcessedFromRaw(a_ValueParameter.maxValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Calculate random value range.
            double dMinValue = double.Parse(MinRawValue, System.Globalization.CultureInfo.InvariantCulture);
            double dMaxValue = double.Parse(MaxRawValue, System.Globalization.CultureInfo.InvariantCulture);
            double dRange = dMaxValue - dMinValue;
            // Uniform value in the range from min to just below max: with min 10, max 20 and
            // NextDouble 0.25 the value is 12.5.
            double dRndValue = dMinValue + (m_rand.NextDouble() * dRange);

            // Write a random value.
            a_ValueParameter.setProcessed(dRndValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Writes back the parameter's own processed form of the value just set, so the stored
            // value is one that this form maps to.
            a_ValueParameter.setProcessed(a_ValueParameter.getProcessed());
        }

        // Remove failed commo from next steps.
        private void removeErrorsFromWorking()
        {
            // The index only advances when nothing was removed, so the element that moves into a
            // removed slot is checked too.
            for (int i = 0; i < m_workingEntries.Count; )
            {
                if (m_workingEntries[i].isError)
                {
                    m_workingEntries.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        // Check communications answer state.
        private void checkCommErrors()
        {
            // Only the result text is set here; removeErrorsFromWorking then drops entries whose
            // isError is set.
            foreach (CTreeNodeTestEntry entry in m_workingEntries)
            {
                if (!string.IsNullOrEmpty(entry.treeNode.treeItemParameter.errorMessage))
                {
                    entry.testResult = "Fehler: " + entry.treeNode.treeItemParameter.errorMessage;
                }
            }
            removeErrorsFromWorking();
        }

        // Extrace tree nodes from entries.
        private IList<IBaseTreeNode> getCommuncationTreeNodes()
        {
            // Filters on isError again, so only entries without an error take part in
            // communication.
            IEnumerable<IBaseTreeNode> nodes = from entry in m_workingEntries where (!entry.isError) select entry.treeNode;
            List<IBaseTreeNode> list = new List<IBaseTreeNode>(m_workingEntries.Count);
            list.AddRange(nodes);
            return list;
        }

        private void communicationDone(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            // On failure or user abort the test ends with a warning, and nextStep is not scheduled
            // again.
            if ((!a_bSuccessful) || (a_bAbortedByUser))
            {
                MethodInvoker finalizationMethod = () =>
                {
                    m_msgProvider.Show("Test abgebrochen.", "Die Parameter konnten nicht gelesen/geschrieben werden. Der Random-Test wird abgebrochen.", "Range-Test", ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                };
                // invoke runs the message box on the dispatcher thread and waits for it to finish.
                m_invokeObject.invoke(finalizationMethod);
                return;
            }
            MethodInvoker nextStepInvoke = nextStep;
            // beginInvoke queues the next step on the dispatcher without blocking the
            // communication callback.
            m_invokeObject.beginInvoke(nextStepInvoke);
        }

        #endregion private methods

        #region private calling conventions

        private int m_nRandomSeed;

        private Random m_rand;

        private List<CTreeNodeTestEntry> m_workingEntries = new List<CTreeNodeTestEntry>();

        /// <summary>
        /// Holds the raw value for each entry as it stood right after randomization, for the
        /// comparison in Finish.
        /// </summary>
        private Dictionary<CTreeNodeTestEntry, string> m_randomValues = new Dictionary<CTreeNodeTestEntry, string>();

        private bool m_bRestartMessage;

        /// <summary>
        /// Starts as Write in execute and is incremented after each step.
        /// </summary>
        private TState m_state;

        private enum TState
        {
            Write,
            Verify,
            Finish
        }

        #endregion private calling conventions
    }
}
