using System;
using System.Collections;
using System.Threading;
using System.Timers;

using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TrovisView4Logic
{
   /// **********************************************************************
   /// <summary>
   /// thread that executes the communication requests
   /// </summary>
   /// **********************************************************************
   class CEasyCommunicationThread: CMyWorkerThread
   {
      #region member variables

      /// <summary>
      /// The command queue is guarded by lock(this), while the abort and sync flags are volatile
      /// and read without a lock.
      /// </summary>
      private ISdcBaseGUI m_SdcBaseGUI;
      private Queue m_CommandQueue = new Queue();
      private AutoResetEvent m_QueuedEvent = new AutoResetEvent(false);
      /// <summary>
      /// Set by abortAll or abortAllAsync and cleared by the worker loop when it handles the abort;
      /// abortAll waits for that clearing.
      /// </summary>
      private volatile bool m_bAbortAll = false;

      /// <summary>
      /// Smallest gap between two device reads, in milliseconds. With 100, a read queued 30 ms
      /// after the last one waits about 70 ms more, checked in 20 ms steps.
      /// </summary>
      private volatile int m_nReadCommandDistance = 0;

      private string m_strLanguage = "eng";

      // default invoke object to wait while dialog box is open
      private IInvokeObject m_defaultInvokeObject;
      /// <summary>
      /// One handler shared by all commands, replaced on every adapter call.
      /// </summary>
      private ErrorEventHandler m_ErrorEvent;

      // state of the synchronous calls
      private volatile bool m_bSyncDone = false;
      private volatile string m_strReadSyncResult;
      private volatile bool m_bSyncError = false;
      /// <summary>
      /// Starts at construction, so even the first read waits out the distance measured from that
      /// moment.
      /// </summary>
      private DateTime m_lastReadCommand = DateTime.Now;

      // command taken from the queue and not yet finished, guarded by lock(this)
      private CEasyCommunicationCommand m_RunningCommand = null;

      #endregion


      #region initialization

      /// -----------------------------------------------------------------------
      /// \brief default constructor
      /// \param [in] a_strLanguage sdc language
      /// -----------------------------------------------------------------------
      internal CEasyCommunicationThread(ISdcBaseGUI a_SdcBaseGUI, string a_strLanguage, IInvokeObject a_defaultInvokeObject)
      {
         m_SdcBaseGUI = a_SdcBaseGUI;
         m_strLanguage = a_strLanguage;
         // The worker runs in a single-threaded apartment.
         apartment = ApartmentState.STA;
         m_defaultInvokeObject = a_defaultInvokeObject;
      }

      public override string getThreadName()
      {
         return "CEasyCommunicationThread";
      }

      #endregion

      #region methods

      /// --------------------------------------------------------------------
      /// \brief sets the error event handler
      /// \param [in] a_ErrorEventHandler error event handler
      /// --------------------------------------------------------------------
      public void setErrorEventHandler(ErrorEventHandler a_ErrorEventHandler)
      {
         m_ErrorEvent = a_ErrorEventHandler;
      }

      /// --------------------------------------------------------------------
      /// \brief set the invoke object for this call
      /// \param [in] a_InvokeObject invoke object
      /// --------------------------------------------------------------------
      public void setInvokeObject(IInvokeObject a_InvokeObject)
      {
         m_IInvokeObject = a_InvokeObject;
      }

      #endregion

      #region thread main call

      #region main run

      /// -----------------------------------------------------------------------
      /// \brief main worker routine
      /// -----------------------------------------------------------------------
      protected override int workerMain()
      {
         // Every abort path does the same thing: clear the flag and set m_bSyncDone, so a
         // synchronous caller stops waiting.
         for (; !m_bTerminate;)
         {
            if (m_bAbortAll)
            {
               lock (this)
               {
                  m_CommandQueue.Clear();
               }
               m_bAbortAll = false;
               m_bSyncDone = true;
               continue;
            }

            // wait until a command is queued
            while (!m_bTerminate)
            {
               // The 50 ms timeout lets the loop notice termination and abort requests even when
               // no one signals the event.
               m_QueuedEvent.WaitOne( 50 /*timeout*/, false);
               lock (this)
               {
                  m_RunningCommand = null;
                  if (m_bAbortAll)
                  {
                     m_CommandQueue.Clear();
                     m_bAbortAll = false;
                     m_bSyncDone = true;
                  }
                  // The queue is checked under the same lock that enqueuing uses, so a command
                  // added just after the wait is not missed.
                  if (m_CommandQueue.Count > 0)
                  {
                     break;
                  }
               }
            }

            if (m_bTerminate)
            {
               break;
            }

            CEasyCommunicationCommand cmd;
            lock (this)
            {
               // Dequeued under the lock; an abort may have emptied the queue since the loop above
               // broke out.
               if (m_CommandQueue.Count == 0)
               {
                  continue;
               }
               cmd = (CEasyCommunicationCommand)m_CommandQueue.Dequeue();
               m_RunningCommand = cmd;
            }
            // An abort that arrived after the dequeue drops this command without running it.
            if (m_bAbortAll)
            {
               m_bAbortAll = false;
               m_bSyncDone = true;
               continue;
            }
            try
            {
               if (cmd is CReadItemCommand)
               {
                  // Enforces the read distance by polling every 20 ms. An abort during the wait
                  // drops the read without running it.
                  while ((DateTime.Now - m_lastReadCommand).TotalMilliseconds < m_nReadCommandDistance )
                  {
                     Thread.Sleep(20);
                     if (m_bAbortAll)
                     {
                        break;
                     }
                  }
                  if (m_bAbortAll)
                  {
                     m_bAbortAll = false;
                     m_bSyncDone = true;
                     continue;
                  }
               }
               cmd.executeCommand(m_SdcBaseGUI);
               if (cmd is CReadItemCommand)
               {
                  // The timestamp is taken after the read completes, so the distance is measured
                  // from the end of one read to the start of the next.
                  m_lastReadCommand = DateTime.Now;
               }
               // An abort during execution throws away the result instead of reporting it.
               if (m_bAbortAll)
               {
                  m_bAbortAll = false;
                  m_bSyncDone = true;
                  continue;
               }

               // Successful sync commands set m_bSyncDone through their callbacks, which run from
               // inside this report.
               cmd.reportResults(this);

               if (m_bAbortAll)
               {
                  lock (this)
                  {
                     m_CommandQueue.Clear();
                  }
                  m_bAbortAll = false;
                  m_bSyncDone = true;
               }
            }
            catch (Exception)
            {
               // Any failure drops all commands still queued, not just the one that failed.
               lock (this)
               {
                  m_CommandQueue.Clear();
               }
               // If an abort is also pending, the error is not reported and the call counts as
               // failed.
               if (m_bAbortAll)
               {
                  lock (this)
                  {
                     m_CommandQueue.Clear();
                  }
                  m_bAbortAll = false;
                  m_bSyncError = true;
                  m_bSyncDone = true;
                  continue;
               }
               if (m_ErrorEvent != null)
               {
                  if (m_IInvokeObject != null)
                  {
                     // Error text is taken from the command; for the connected check both item and
                     // text are null.
                     m_IInvokeObject.invoke(m_ErrorEvent, new Object[] { this, new CErrorEventArg(cmd.getErrorItem(), cmd.getErrorText()) });
                  }
                  else
                  {
                     m_ErrorEvent(this, new CErrorEventArg(cmd.getErrorItem(), cmd.getErrorText()));
                  }
               }
               // Sync callers see failure through m_bSyncError, which is set after the error
               // handler has run.
               m_bSyncError = true;
               m_bSyncDone = true;
            }
         }
         return 0;
      }

      #endregion

      #region command functions

      /// -----------------------------------------------------------------------
      /// \brief callback for async read
      /// \param [in] a_strItem internal item id
      /// -----------------------------------------------------------------------
      public void readItemAsync(string a_strItem, ReadResultEventHandler a_readCommand)
      {
         // The command takes the invoke object current at queueing time.
         CReadItemCommand cmd = new CReadItemCommand(a_strItem, m_strLanguage);
         cmd.readResult = a_readCommand;
         cmd.invokeObject = m_IInvokeObject;
         lock (this)
         {
            m_CommandQueue.Enqueue(cmd);
         }
         // Wakes the worker at once instead of waiting for its 50 ms poll.
         m_QueuedEvent.Set();
      }

      /// -----------------------------------------------------------------------
      /// \brief call for sync read
      /// \param [in] a_strItem internal item id
      /// -----------------------------------------------------------------------
      internal string readItemSyncWithMessageQueue(string a_strItem)
      {
         CReadItemCommand cmd = new CReadItemCommand(a_strItem, m_strLanguage);
         cmd.readResult = new ReadResultEventHandler(readItemSyncCallback);
         cmd.invokeObject = m_IInvokeObject;
         // The sync flags are reset before the command is queued, so the worker cannot set them
         // before this reset.
         m_bSyncDone = false;
         m_strReadSyncResult = null;
         m_bSyncError = false;
         lock (this)
         {
            m_CommandQueue.Enqueue(cmd);
         }
         m_QueuedEvent.Set();
         // Polls every 20 ms and pumps invokes, so results marshalled back to this thread can
         // still be delivered.
         while (!m_bSyncDone)
         {
         if (m_IInvokeObject != null)
            {
               m_IInvokeObject.pumpInvokes();
            }
            else
            {
               m_defaultInvokeObject.pumpInvokes();
            }
            Thread.Sleep(20);
         }
         // Null on failure or abort, because the callback never ran.
         return m_strReadSyncResult;
      }

      /// -----------------------------------------------------------------------
      /// \brief the callback-function for the read
      /// \param [in] a_args string consists item, value
      /// -----------------------------------------------------------------------
      private void readItemSyncCallback(Object e, IReadItemEventArg a_args)
      {
         m_strReadSyncResult = a_args.Value;
         m_bSyncDone = true;
      }

      /// -----------------------------------------------------------------------
      /// \brief function for the communication thread to write any item
      /// \param [in] a_strItem internal id of item that should be read
      /// \param [in] a_strData data to write
      /// \return true if successful
      /// -----------------------------------------------------------------------
      public void writeItemAsync(string a_strItem, string a_strData, WriteResultEventHandler a_writeCommand)
      {
         CWriteItemCommand cmd = new CWriteItemCommand(a_strItem, a_strData, m_strLanguage);
         cmd.writeResult = a_writeCommand;
         cmd.invokeObject = m_IInvokeObject;
         lock (this)
         {
            m_CommandQueue.Enqueue(cmd);
         }
         m_QueuedEvent.Set();
      }

      /// -----------------------------------------------------------------------
      /// \brief is the device connected
      /// -----------------------------------------------------------------------
      public bool isDeviceConnected()
      {
         // Waits on the command's own done flag rather than the shared sync flags, and stops
         // waiting when the command was dropped without running.
         CIsDeviceConnectedCommand cmd = new CIsDeviceConnectedCommand();
         lock (this)
         {
            m_CommandQueue.Enqueue(cmd);
         }
         m_QueuedEvent.Set();
         // Done is set in executeCommand's finally block, even when the connection query throws.
         while (!cmd.done)
         {
            lock (this)
            {
               if (!cmd.done && m_RunningCommand != cmd && !m_CommandQueue.Contains(cmd))
               {
                  break;
               }
            }
            if (m_IInvokeObject != null)
            {
               m_IInvokeObject.pumpInvokes();
            }
            else
            {
               m_defaultInvokeObject.pumpInvokes();
            }
            Thread.Sleep(20);
         }
         return cmd.result;
      }

      /// -----------------------------------------------------------------------
      /// \brief function for the communication thread to write any item
      /// \param [in] a_strItem internal id of item that should be read
      /// \param [in] a_strData data to write
      /// \return true if successful
      /// -----------------------------------------------------------------------
      public bool writeItemSyncWithMessageQueue(string a_strItem, string a_strData)
      {
         CWriteItemCommand cmd = new CWriteItemCommand(a_strItem, a_strData, m_strLanguage);
         cmd.writeResult = new WriteResultEventHandler(writeItemSyncCallback);
         cmd.invokeObject = m_IInvokeObject;
         m_bSyncDone = false;
         // Unlike the read, the write needs no result value; success is judged only by the error
         // flag, which the callback clears once the write has been reported.
         m_bSyncError = true;
         lock (this)
         {
            m_CommandQueue.Enqueue(cmd);
         }
         m_QueuedEvent.Set();
         while (!m_bSyncDone)
         {
            if (m_IInvokeObject != null)
            {
               m_IInvokeObject.pumpInvokes();
            }
            else
            {
               m_defaultInvokeObject.pumpInvokes();
            }
            Thread.Sleep(20);
         }
         // An abort sets m_bSyncDone without the callback clearing m_bSyncError, so an aborted
         // write returns false.
         return !m_bSyncError;
      }

      /// -----------------------------------------------------------------------
      /// \brief the callback-function for the write
      /// \param [in] a_args items
      /// -----------------------------------------------------------------------
      private void writeItemSyncCallback(object e, IWriteItemEventArg a_args)
      {
         m_bSyncError = false;
         m_bSyncDone = true;
      }

      /// -----------------------------------------------------------------------
      /// \brief function to abort all actions
      /// -----------------------------------------------------------------------
      public void abortAll()
      {
         // The queue is cleared here and again by the worker, so commands queued in between are
         // dropped as well.
         lock (this)
         {
            m_CommandQueue.Clear();
         }
         m_bAbortAll = true;
         // wait for synchronous command to finish
         while (m_bAbortAll)
         {
            if (m_IInvokeObject != null)
            {
               m_IInvokeObject.pumpInvokes();
            }
            Thread.Sleep(20);
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief asynchronious function to abort all actions
      /// -----------------------------------------------------------------------
      public void abortAllAsync()
      {
         lock (this)
         {
            m_CommandQueue.Clear();
         }
         // Returns without waiting; the worker clears the flag later.
         m_bAbortAll = true;
      }

      /// --------------------------------------------------------------------
      /// \brief command distance for read commands
      /// --------------------------------------------------------------------
      public int readCommandDistance
      {
         get
         {
            return m_nReadCommandDistance;
         }
         set
         {
            m_nReadCommandDistance = value;
         }
      }


      #endregion

      #endregion

   }
}
