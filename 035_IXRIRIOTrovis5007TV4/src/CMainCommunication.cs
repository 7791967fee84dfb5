/*
 * Before- and after-write hooks that, when the current protocol table's library is "SdcSSP5GUI",
 * send the last parameter id and value pair from the tree through the EasyCommunicationAdapter and
 * block until the device answers. Each hook subscribes the two static handlers, calls writeAsync
 * and then waits on one shared AutoResetEvent. Whichever handler fires first records success or
 * failure in a shared static flag and releases the wait. Because the event and the flag are
 * static, calls that overlap on different threads would use the same ones.
 */
using IXRIRIO.CoreObjects;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5007_TV4
{
    public class CMainCommunication
    {
        /// <summary>
        /// Shared by both hooks; it starts unsignalled, and because it is an AutoResetEvent each
        /// Set releases one WaitOne and then resets.
        /// </summary>
        private static AutoResetEvent m_commEvent = new AutoResetEvent(false);
        /// <summary>
        /// Written by the handlers while a hook is blocked in WaitOne, and read by globalPreWrite
        /// once the wait ends.
        /// </summary>
        private static bool m_bCommResult = false;

        //---------------------------------------------------------------------------------------------
        public static CSimpleActionResult globalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            string sInvariantName = a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library;
            // For any other library the hook succeeds at once without touching the adapter.
            if (sInvariantName != "SdcSSP5GUI")
            {
                return true;
            }

            IEasyCommunicationAdapter isacom = null;
            try
            {
                // The last two tree items are taken as parameter id and value. With fewer than
                // three items iCount is not positive and nothing is sent; with 5 items, iCount is
                // 3, the id is item [3] and the value is item [4].
                int iCount = a_data.Count - 2;
                isacom = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                m_bCommResult = false;

                // The error handler is attached before the count check, and the finally block
                // detaches it on every path.
                isacom.errorResultEvent += new ErrorEventHandler(communication_errorResultEvent);
                if (iCount > 0)
                {
                    string sParameterId = a_data[iCount].Value;
                    string sValue = a_data[iCount + 1].Value;

                    m_bCommResult = false;

                    isacom.writeAsyncResultEvent += new WriteResultEventHandler(communication_writeAsyncResultEvent);
                    isacom.writeAsync(sParameterId, sValue);

                    // Blocks the calling thread with no timeout until one of the two handlers
                    // calls Set.
                    m_commEvent.WaitOne();

                    isacom.writeAsyncResultEvent -= new WriteResultEventHandler(communication_writeAsyncResultEvent);

                    // True only when the write-result event arrived before any error event.
                    return m_bCommResult;
                }

                return true;
            }
            finally
            {
                isacom.errorResultEvent -= new ErrorEventHandler(communication_errorResultEvent);
                isacom?.Dispose();
            }
        }

        //---------------------------------------------------------------------------------------------
        public static CSimpleActionResult globalPostWrite(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            string sInvariantName = a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library;
            if (sInvariantName != "SdcSSP5GUI")
            {
                return true;
            }

            IEasyCommunicationAdapter isacom = null;
            try
            {
                int iCount = a_data.Count - 2;
                // Same id and value selection as in globalPreWrite, but here the adapter is
                // fetched and both handlers are attached only when there is something to send.
                if (iCount > 0)
                {
                    string sParameterId = a_data[iCount].Value;
                    string sValue = a_data[iCount + 1].Value;

                    isacom = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                    m_bCommResult = false;

                    isacom.writeAsyncResultEvent += new WriteResultEventHandler(communication_writeAsyncResultEvent);
                    isacom.errorResultEvent += new ErrorEventHandler(communication_errorResultEvent);
                    isacom.writeAsync(sParameterId, sValue);

                    m_commEvent.WaitOne();

                    isacom.errorResultEvent -= new ErrorEventHandler(communication_errorResultEvent);
                    isacom.writeAsyncResultEvent -= new WriteResultEventHandler(communication_writeAsyncResultEvent);
                }
            }
            finally
            {
                isacom?.Dispose();
            }

            // The post-write hook reports success whatever the device answered; m_bCommResult is
            // not consulted.
            return true;
        }

        private static void communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // Marks the write as failed and wakes the waiting hook.
            m_bCommResult = false;
            m_commEvent.Set();
        }

        private static void communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // Marks the write as succeeded and wakes the waiting hook.
            m_bCommResult = true;
            m_commEvent.Set();
        }
    }
}
