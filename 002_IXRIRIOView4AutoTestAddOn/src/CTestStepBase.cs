/*
 * Runs single steps of a function test against one device parameter. The base class holds the test
 * environment, the parameter's tree node and the item taken from the test sheet. run stores the
 * completion callback and starts the subclass, which begins an asynchronous read or write through
 * the host's remote control. Host callbacks then record failures in the environment and call
 * signalFinishedTest. The configure step writes a value, compares the outcome with the expected
 * acceptance, waits, and optionally reads the value back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;

namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// One step of a function test on one parameter of the device: it reads or writes the parameter's
    /// tree node through the host, records failures in the test's environment and calls back when done.
    /// </summary>
    internal abstract class CTestStepBase
    {
        /// <summary>
        /// Failures and success texts from every step go into this shared environment.
        /// </summary>
        protected ITestEnvironmentProvider_PLUS m_testEnvironment;
        protected Action m_callback;

        protected CTestStepBase(ITestEnvironmentProvider_PLUS a_testEnvironment, IBaseTreeNode a_parameterTreeNode)
        {
            // Each of the item constructors sets exactly one of watchItem, startItem or
            // configurationItem, and the other two stay null.
            m_testEnvironment = a_testEnvironment;
            parameterTreeNode = a_parameterTreeNode;
        }

        protected CTestStepBase(ITestEnvironmentProvider_PLUS a_testEnvironment, IBaseTreeNode a_parameterTreeNode, CMonitoringParameterItem a_watchItem)
            : this(a_testEnvironment, a_parameterTreeNode)
        {
            watchItem = a_watchItem;
        }

        protected CTestStepBase(ITestEnvironmentProvider_PLUS a_testEnvironment, IBaseTreeNode a_parameterTreeNode, CStartParameterItem a_startItem)
            : this(a_testEnvironment, a_parameterTreeNode)
        {
            startItem = a_startItem;
        }

        protected CTestStepBase(ITestEnvironmentProvider_PLUS a_testEnvironment, IBaseTreeNode a_parameterTreeNode, CConfigurationParameterItem a_configurationItem)
            : this(a_testEnvironment, a_parameterTreeNode)
        {
            configurationItem = a_configurationItem;
        }

        /// <summary>
        /// Settable because a step may switch to a substitute node, and later reads, writes and
        /// failure records then use that node.
        /// </summary>
        internal IBaseTreeNode parameterTreeNode { get; set; }

        internal CMonitoringParameterItem watchItem { get; }

        internal CStartParameterItem startItem { get; }

        internal CConfigurationParameterItem configurationItem { get; }

        internal void run(Action a_callback)
        {
            // The callback is stored before runInternal, because a step may finish synchronously,
            // as the configure step does when no usable node exists.
            m_callback = a_callback;
            runInternal();
        }

        protected abstract void runInternal();

        protected void beginRead(Action<AsyncCommResult, bool, object> a_callback, object a_tag)
        {
            // Wraps the step's callback for the host, which passes a_tag back to it when the read
            // completes.
            m_testEnvironment.appRemoteControl.beginReadTreeNodes(new List<IBaseTreeNode> { parameterTreeNode }, false, false, true, false, CAsyncCommResult.wrap(a_callback), a_tag);
        }

        protected void beginWrite(Action<AsyncCommResult, bool, object> a_callback, object a_tag)
        {
            m_testEnvironment.appRemoteControl.beginWriteTreeNodes(new List<IBaseTreeNode> { parameterTreeNode }, false, false, true, false, CAsyncCommResult.wrap(a_callback), false, a_tag);
        }

        protected void addFailedObjectText(string a_strText)
        {
            // Records the ID of the current node, which after a substitution is the substitute's
            // ID.
            m_testEnvironment.failedObjects.Add(new CFailedObject(parameterTreeNode.id, a_strText));
        }

        protected void finalizeSucceededTest(string a_strText)
        {
            m_testEnvironment.TestResultOnSuccess += a_strText + Environment.NewLine;
        }

        protected void signalFinishedTest()
        {
            // Does nothing when no callback was stored through run.
            m_callback?.Invoke();
        }

        /// <summary>
        /// Another tree node of the same parameter that has every property asked for (readable,
        /// writeable, visible, not locked), or null.
        /// </summary>
        protected IBaseTreeNode searchForAlternativeTreeID(string a_strItemId, bool a_bReadable, bool a_bWriteable, bool a_bVisible, bool a_bNotLocked)
        {
            // Returns the first matching node in the tree table's order and skips the current
            // node. IDs are compared as strings, and a false flag means that property is not
            // checked. For example, the configure step's arguments (false, true, true, true)
            // ignore readability.
            return m_testEnvironment.database.currentTreeTable.nodeList.FirstOrDefault(a_node =>
                a_node != parameterTreeNode
                && a_node.treeItemParameter != null
                && a_node.treeItemParameter.id.ToString() == a_strItemId
                && (!a_bReadable || a_node.isItemReadable)
                && (!a_bWriteable || a_node.isItemWriteable)
                && (!a_bVisible || a_node.isItemVisible)
                && (!a_bNotLocked || !a_node.isItemLocked));
        }
    }

    /// <summary>
    /// Writes a configuration value to the device; with verifyRead it reads the value back. A
    /// refused write is a failure unless the test sheet expects the device to refuse it.
    /// </summary>
    internal class CConfigureValueTestStep : CTestStepBase
    {
        internal CConfigureValueTestStep(ITestEnvironmentProvider_PLUS a_testEnvironment, IBaseTreeNode a_parameterTreeNode, CConfigurationParameterItem a_configurationItem)
            : base(a_testEnvironment, a_parameterTreeNode, a_configurationItem)
        {
        }

        protected override void runInternal()
        {
            // A node that cannot be written, is locked or is hidden is swapped for another node of
            // the same parameter, if one qualifies.
            if (!parameterTreeNode.isItemWriteable || parameterTreeNode.isItemLocked || !parameterTreeNode.isItemVisible)
            {
                IBaseTreeNode newNode = searchForAlternativeTreeID(Convert.ToString(configurationItem.itemId), false, true, true, true);
                if (newNode != null)
                {
                    parameterTreeNode = newNode;
                }
            }
            // Rechecks the node, which is either the substitute or the original when none was
            // found. Only a usable node lets the write proceed.
            if (!parameterTreeNode.isItemWriteable || parameterTreeNode.isItemLocked || !parameterTreeNode.isItemVisible)
            {
                addFailedObjectText("Der Parameter " + configurationItem.name + " ist gesperrt, versteckt und/oder nicht schreibbar");
                signalFinishedTest();
                return;
            }
            // Sets the raw value on the node's parameter, and beginWrite then sends that node to
            // the host.
            parameterTreeNode.treeItemParameter.Value = configurationItem.rawValue;
            beginWrite(writeCallback, null);
        }

        private void writeCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // A write counts as done only when the host reports success and the parameter carries
            // no error message.
            bool bWritten = a_result == AsyncCommResult.SUCCESSFUL && parameterTreeNode.treeItemParameter.errorMessage == null;
            // Example: if checkWriteSuccess is false, meaning the device should refuse, a
            // successful write is a failure, while a refusal records nothing.
            if (bWritten != configurationItem.checkWriteSuccess)
            {
                addFailedObjectText(bWritten
                    ? "Der Parameter " + configurationItem.name + " konnte geschrieben werden. \n Laut Testkonfiguration solle der Schreibbefehl vom Gerät abgelehnt werden."
                    : "Der Parameter " + configurationItem.name + " konnte nicht geschrieben werden. " + parameterTreeNode.treeItemParameter.errorMessage);
            }
            // Blocks the host's callback thread for PostWriteDelay before reading back or
            // finishing.
            System.Threading.Thread.Sleep(configurationItem.PostWriteDelay);
            // Reads back only when the write actually went through, so an expected refusal ends
            // the step here.
            if (bWritten && configurationItem.verifyRead)
            {
                beginRead(verifyReadCallback, null);
            }
            else
            {
                signalFinishedTest();
            }
        }

        private void verifyReadCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // Any failed read is reported first, and the value is only compared after a successful
            // read.
            if (a_result != AsyncCommResult.SUCCESSFUL || parameterTreeNode.treeItemParameter.errorMessage != null)
            {
                addFailedObjectText("Parameter " + configurationItem.name + " konnte nicht gelesen werden. " + parameterTreeNode.treeItemParameter.errorMessage);
            }
            else if (parameterTreeNode.treeItemParameter.Value != configurationItem.rawValue)
            {
                addFailedObjectText("Der Parameter " + configurationItem.name + " hat nach dem Schreiben den Wert " + parameterTreeNode.treeItemParameter.Value + " statt " + configurationItem.rawValue);
            }
            // Both read outcomes end here, so the test moves on even after a mismatch.
            signalFinishedTest();
        }
    }
}
