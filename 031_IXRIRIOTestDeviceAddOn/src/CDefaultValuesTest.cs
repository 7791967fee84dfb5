/*
 * Checks that every listed parameter reads back from the device with its database default value.
 * After the user confirms a factory reset, execute clears each parameter's error and data source
 * and starts an asynchronous read. The read's callback moves to the WPF dispatcher, which either
 * reports the abort or runs checkEntries to write a German result text into each entry.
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
    /// Test if defaults are these values/settings that we expect.
    /// The tester must manually execute a factory reset, because the DeviceSing
    /// application holds internal parameters that are not exposed to the GUI, but will
    /// affect calculations nonetheless.
    /// </summary>
    internal class CDefaultValuesTest : CBaseTest
    {
        #region public methods
        internal CDefaultValuesTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database) : base(a_treeNodeList, a_database)
        {
        }

        public override void execute()
        {
            // Any answer other than Ok ends the test before any parameter is touched or read.
            if (m_msgProvider.Show("Reset ausführen.", "Bitte führen Sie einen Geräte-Reset (laden der Werkseinstellungen) aus.", "Defaultwertte-Test", ProviderMessageBoxButtons.OkCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button1) != ProviderMessageBoxResultEx.Ok)
            {
                return;
            }

            // Sized to the entry count because it gets exactly one node per entry.
            List<IBaseTreeNode> treeNodeList = new List<IBaseTreeNode>(m_treeNodeList.Count);
            foreach (CTreeNodeTestEntry treeNodeEntry in m_treeNodeList)
            {
                treeNodeList.Add(treeNodeEntry.treeNode);
                // Clearing the error and setting the source to Unknown lets checkEntry tell values
                // freshly read in this run from stale ones.
                treeNodeEntry.treeNode.treeItemParameter.errorMessage = null;
                ((ITV4Parameter)treeNodeEntry.treeNode.treeItemParameter).parameterSource = TParameterDataSource.Unknown;
            }

            onProgress("Lesen der Parameter...");
            // The call returns at once; communicationDone runs when the read finishes.
            m_applicationRemoteControl.beginReadTreeNodes(treeNodeList, false, true, true, true, communicationDone, null);
        }

        #endregion public methods

        #region private methods

        private void communicationDone(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            // A failed or user-aborted read ends the test with a warning and leaves all entry
            // results unchanged.
            if ((!a_bSuccessful) || (a_bAbortedByUser))
            {
                MethodInvoker finalizationMethod = () =>
                {
                    onProgress(null);
                    m_msgProvider.Show("Test abgebrochen.", "Die Parameter konnten nicht gelesen werden. Der Defaultwerte-Test wird abgebrochen.", "Defaultwertte-Test", ProviderMessageBoxButtons.Ok, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1);
                };
                // The message box must run on the dispatcher thread because the callback may
                // arrive on another thread.
                m_invokeObject.invoke(finalizationMethod);
                return;
            }
            MethodInvoker checkMethod = checkEntries;
            // Checking runs on the dispatcher because it writes test results that the user
            // interface shows.
            m_invokeObject.beginInvoke(checkMethod);
        }

        private void checkEntries()
        {
            onProgress(null);
            foreach (CTreeNodeTestEntry entry in m_treeNodeList)
            {
                checkEntry(entry);
            }
        }

        /// <summary>
        /// The checks run in order, and the first match decides the result: a communication error,
        /// then a parameter not read back in this run, then a mismatch with the default, and
        /// otherwise OK.
        /// </summary>
        private void checkEntry(CTreeNodeTestEntry a_entry)
        {
            // Cast to test for ITV4Parameter.
            ITV4Parameter t4Parameter = a_entry.treeNode.treeItemParameter as ITV4Parameter;
            if (!string.IsNullOrEmpty(t4Parameter.errorMessage))
            {
                a_entry.testResult = "Komm. Fehler: " + t4Parameter.errorMessage;
                return;
            }
            if (t4Parameter.parameterSource != TParameterDataSource.ReadBack)
            {
                a_entry.testResult = "Nicht getestet (wurde nicht gelesen)";
                return;
            }
            // Raw values are compared, not processed ones; for example, a device value of 5
            // against a default of 5 gives OK.
            if (t4Parameter.Value != t4Parameter.defaultValue)
            {
                a_entry.testResult = "Fehler: Defaultwert (Rohwert) im Gerät ist: " + t4Parameter.Value + " aber in der Datenbank ist es:" + t4Parameter.defaultValue;
                return;
            }
            a_entry.testResult = "OK";
        }

        #endregion private methods
    }
}
