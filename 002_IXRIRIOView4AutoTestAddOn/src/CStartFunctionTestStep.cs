/*
 * Test step that starts a device function by writing a configured raw value to one parameter.
 * runInternal makes sure the node can be written, trying an alternative tree node if it can't,
 * then edits the value and starts an asynchronous write. The write callback checks the result
 * against whether the configuration expects the write to succeed. It then waits PostActionDelay
 * milliseconds on a DispatcherTimer before calling signalFinishedTest.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Windows.Threading;
using System;

namespace IXRIRIO.View4.AutoTestAddOn
{
    internal class CStartFunctionTestStep : CTestStepBase
    {
        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
        /// finishing call runs there.
        /// </summary>
        readonly DispatcherTimer m_timer = new DispatcherTimer();
        
        internal CStartFunctionTestStep(ITestEnvironmentProvider_PLUS a_TestEnvironmentProvider, IBaseTreeNode a_parameterTreeNode, TestCreation.DataModel.CStartParameterItem a_startItem) :
                base(a_TestEnvironmentProvider, a_parameterTreeNode, a_startItem)
        {
        }


        void writeStartValueCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result != AsyncCommResult.Success || parameterTreeNode.treeItemParameter.errorMessage != null)
            {
                // checkWriteSuccess set means the write has to succeed, so a failed write is an
                // error only in that case.
                if(startItem.checkWriteSuccess)
                {
                    addFailedObjectText("Der Parameter " + startItem.name + " konnte nicht geschrieben werden. " + parameterTreeNode.treeItemParameter.errorMessage);
                }
            }
            else if(a_result == AsyncCommResult.Success && parameterTreeNode.treeItemParameter.errorMessage == null)
            {
                // With checkWriteSuccess off the device is expected to reject the write, so a
                // successful write is the error.
                if(!startItem.checkWriteSuccess)
                {
                    addFailedObjectText("Der Parameter " + startItem.name + " konnte geschrieben werden. \n Laut Testkonfiguration solle der Schreibbefehl vom Gerät abgelehnt werden.");
                }
            }

            // The delay applies whatever the write outcome, giving the started function time
            // before the step ends.
            m_timer.Interval = TimeSpan.FromMilliseconds(startItem.PostActionDelay);
            m_timer.Tick += new EventHandler(timer_Tick);
            m_timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per start.
            m_timer.Stop();
            signalFinishedTest();
        }

        protected override void runInternal()
        {

            // && binds tighter than ||, so this reads: not writable, or locked without
            // executeFlag, or hidden.
            if(!parameterTreeNode.isItemWriteable || parameterTreeNode.isItemLocked && !parameterTreeNode.treeItemParameter.executeFlag || !parameterTreeNode.isItemVisible)
            {
                var newNode = searchForAlternativeTreeID(Convert.ToString(startItem.itemId), false, true, true, true);
                if(newNode != null)
                {
                    parameterTreeNode = newNode; 
                }
            }

            // Exact negation of the check above. It is evaluated again because parameterTreeNode
            // may have been replaced by the alternative node.
            if (parameterTreeNode.isItemWriteable && (!parameterTreeNode.isItemLocked || parameterTreeNode.treeItemParameter.executeFlag) && parameterTreeNode.isItemVisible)
            {
                parameterTreeNode.treeItemParameter.preEdit(null);
                parameterTreeNode.treeItemParameter.Value = startItem.rawValue;
                parameterTreeNode.treeItemParameter.postEdit(null);
                beginWrite(writeStartValueCallback, " ");
            }
            else
            {
                addFailedObjectText("Der Parameter " + startItem.name + " ist gesperrt, versteckt und/oder nicht schreibbar");
                signalFinishedTest();
                return;
            }
        }
    }
}
