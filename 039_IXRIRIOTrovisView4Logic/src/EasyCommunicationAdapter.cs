using System;
using System.Globalization;
using System.Timers;

using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TrovisView4Logic
{
   /// *********************************************************
   /// <summary>
   /// EasyCommunicationAdapter-Implementation of IEasyCommunicationAdapter, old import from V3
   /// </summary>
   /// *********************************************************
   public class CEasyCommunicationAdapter: IEasyCommunicationAdapter, IDisposable
   {
      #region member variables

      /// <summary>
      /// The adapter owns one worker thread, which is started in the constructor and stopped in
      /// Dispose.
      /// </summary>
      private ISdcBaseGUI m_SdcBaseGUI;
      private CEasyCommunicationThread m_Thread;
      private IInvokeObject m_invokeObject;

      #endregion

      #region create

      /// -----------------------------------------------------------------------
      /// \brief constructor for query tv4 objects
      /// \param [in] a_SdcBaseGUI sdc adapter
      /// \param [in] a_strLanguage current language
      /// \param [in] a_defaultInvokeObject the default invoker
      /// -----------------------------------------------------------------------
      public CEasyCommunicationAdapter(ISdcBaseGUI a_SdcBaseGUI, string a_strLanguage, IInvokeObject a_defaultInvokeObject)
      {
         m_SdcBaseGUI = a_SdcBaseGUI;
         // The default invoke object is used for pumping while waiting on synchronous calls when
         // no invoke object has been set.
         m_Thread = new CEasyCommunicationThread(m_SdcBaseGUI, a_strLanguage, a_defaultInvokeObject);
         // The thread starts right away, so commands can be queued as soon as construction
         // returns.
         m_Thread.startThread();
      }

      #endregion
    
      #region IEasyCommunicationAdapter Members

      /// --------------------------------------------------------------------
      /// \brief accessor for Sdc-level
      /// --------------------------------------------------------------------
      public IClientDeviceCommunication getClientDeviceCommunication()
      {
         // All three connection accessors return the same remoteClientConnection object, seen
         // through different interfaces.
         return m_SdcBaseGUI.remoteClientConnection;
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for remote client
      /// \return the remote client connection
      /// --------------------------------------------------------------------
      public IRemoteClientConnection getRemoteClientConnection()
      {
         return m_SdcBaseGUI.remoteClientConnection;
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for remote client
      /// \return the remote client connection
      /// --------------------------------------------------------------------
      public IClientConnection getClientConnection()
      {
        return m_SdcBaseGUI.remoteClientConnection;
      }

      /// --------------------------------------------------------------------
      /// \brief fetches errorEnum from ISdcBaseGUI
      /// \param [in] a_parameterErrorEnum
      /// \return corresponding short message
      /// --------------------------------------------------------------------
      public string getParameterErrorEnumText(RWParameterErrorEnum a_parameterErrorEnum)
      {
         return m_SdcBaseGUI.getParameterErrorEnumText(a_parameterErrorEnum);

      }

      /// --------------------------------------------------------------------
      /// \brief fetches detailed error text 
      /// \param [in] a_readWriteParameter contains errorEnum that specifies what detailed error text should be used
      /// \return corresponding detailed error text
      /// --------------------------------------------------------------------
      public string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
      {
         return m_SdcBaseGUI.getParameterErrorText(a_readWriteParameter);

      }



      /// --------------------------------------------------------------------
      /// \brief error handler for async results
      /// --------------------------------------------------------------------
      public event ErrorEventHandler errorResultEvent;

      /// --------------------------------------------------------------------
      /// \brief result handler for read async results
      /// --------------------------------------------------------------------
      public event ReadResultEventHandler readAsyncResultEvent;

      /// --------------------------------------------------------------------
      /// \brief result handler for write async results
      /// --------------------------------------------------------------------
      public event WriteResultEventHandler writeAsyncResultEvent;

      /// --------------------------------------------------------------------
      /// \brief invokeObject that should be used to report   the data
      /// --------------------------------------------------------------------
      public IInvokeObject invokeObject
      {
         get
         {
            return m_invokeObject;
         }
         set
         {
            m_invokeObject = value;
            // The new invoker applies only to commands queued after this point, because each
            // command copies the invoker when it is created.
            m_Thread.setInvokeObject(m_invokeObject);
         }
      }

      /// --------------------------------------------------------------------
      /// \brief abort all reader and writer
      /// --------------------------------------------------------------------
      public void abortAll()
      {
         // Blocks until the worker has taken note of the abort, pumping invokes while it waits.
         m_Thread.abortAll();
      }
       
      /// --------------------------------------------------------------------
      /// \brief abort all reader and writer
      /// \note this method is asynchronous
      /// --------------------------------------------------------------------
      public void abortAllAsync()
      {
         // Only clears the queue and raises the flag; a command already running still finishes,
         // but its result is dropped.
         m_Thread.abortAllAsync();
      }

      /// --------------------------------------------------------------------
      /// \brief reading of one single item
      /// \param [in] a_strItem internal id of item that should be read
      /// --------------------------------------------------------------------
      public void readAsync(string a_strItem)
      {
         // There is one error handler for the whole thread, so whoever queued last decides who
         // receives errors, even those of commands queued earlier.
         m_Thread.setErrorEventHandler(errorResultEvent);
         m_Thread.readItemAsync(a_strItem, readAsyncResultEvent);
      }

      /// --------------------------------------------------------------------
      /// \brief reading of one single item
      /// \param [in] a_strItem internal id of item that should be read
      /// \return string-value read
      /// --------------------------------------------------------------------
      public string readSyncWithMessageQueue(string a_strItem)
      {
         m_Thread.setErrorEventHandler(errorResultEvent);
         // Blocks the caller, pumping invokes, until the read completes. Returns null when the
         // read fails or an abort cancels it.
         return m_Thread.readItemSyncWithMessageQueue(a_strItem);
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be written
      /// \param [in] a_strValue value to write
      /// --------------------------------------------------------------------
      public void writeAsync(string a_strItem, string a_strValue)
      {
         m_Thread.setErrorEventHandler(errorResultEvent);
         m_Thread.writeItemAsync(a_strItem, a_strValue, writeAsyncResultEvent);
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be written
      /// \param [in] a_fValue double value to write
      /// --------------------------------------------------------------------
      public void writeAsync(string a_strItem, double a_fValue)
      {
         // The invariant culture keeps the decimal point as "." whatever the UI culture, so 1.5 is
         // sent as "1.5" and not "1,5".
         writeAsync(a_strItem, a_fValue.ToString(CultureInfo.InvariantCulture));
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be written
      /// \param [in] a_nValue int value to write
      /// --------------------------------------------------------------------
      public void writeAsync(string a_strItem, int a_nValue)
      {
         // int.ToString uses the current culture; for plain integers this produces the digits with
         // a leading minus sign.
         writeAsync(a_strItem, a_nValue.ToString());
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be wrote
      /// \param [in] a_strValue value to write
      /// \return true if successful
      /// --------------------------------------------------------------------
      public bool writeSyncWithMessageQueue(string a_strItem, string a_strValue)
      {
         m_Thread.setErrorEventHandler(errorResultEvent);
         // Returns false if the command threw while executing or reporting, or when an abort
         // ended the wait.
         return m_Thread.writeItemSyncWithMessageQueue(a_strItem, a_strValue);
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be wrote
      /// \param [in] a_nValue value to write
      /// \return true if successful
      /// --------------------------------------------------------------------
      public bool writeSyncWithMessageQueue(string a_strItem, int a_nValue)
      {
         return writeSyncWithMessageQueue(a_strItem, a_nValue.ToString());
      }

      /// --------------------------------------------------------------------
      /// \brief writing of one single item
      /// \param [in] a_strItem internal id of item that should be read
      /// \param [in] a_fValue value to write
      /// \return true if successful
      /// --------------------------------------------------------------------
      public bool writeSyncWithMessageQueue(string a_strItem, double a_fValue)
      {
         // The invariant culture is used here too, so the value the device receives does not
         // depend on the user's locale.
         return writeSyncWithMessageQueue(a_strItem, a_fValue.ToString(CultureInfo.InvariantCulture));
      }

      /// --------------------------------------------------------------------
      /// \brief fetch the
      /// \return true if interface is connected
      /// --------------------------------------------------------------------
      public bool isDeviceConnectedWithMessageQueue()
      {
         // Queued behind any pending commands, so the answer waits until those have run.
         return m_Thread.isDeviceConnected();
      }

      /// --------------------------------------------------------------------
      /// \brief the minimal distance between to read command in [ms]
      /// --------------------------------------------------------------------
      public int readCommandDistance
      {
         get
         {
            // A value of 0 turns off the spacing between reads.
            return m_Thread.readCommandDistance;
         }
         set
         {
            m_Thread.readCommandDistance = value;
         }
      }

      #endregion

      #region IDisposable Members

      /// --------------------------------------------------------------------
      /// \brief stuff for disposing the object
      /// --------------------------------------------------------------------
      public void Dispose()
      {
         // Sets the thread's terminate request before deciding whether to wait for it.
         m_Thread.stopThread();
         // if we are synchron call waitfor terminate
         // otherwise there is no problem since the worker thread doesn't touch any data
         if (m_invokeObject != null)
         {
            // Waits for the thread to end only when an invoke object is set, so any invoke still
            // pending can be pumped before the wait returns.
            m_Thread.waitForTerminate(true);
         }
      }

      #endregion
   }

   #region command class

   /// **********************************************************************
   /// <summary>
   /// a command for communication thread
   /// </summary>
   /// **********************************************************************
   abstract class CEasyCommunicationCommand
   {
      /// --------------------------------------------------------------------
      /// \brief will be called for executing the command
      /// --------------------------------------------------------------------
      public abstract void executeCommand(ISdcBaseGUI a_sdcBaseGUI);

      /// --------------------------------------------------------------------
      /// \brief returns any occurred error text, returns null if there is no error
      /// \return error string
      /// --------------------------------------------------------------------
      public abstract string getErrorText();

      /// --------------------------------------------------------------------
      /// \brief reports the result of the command
      /// \param [in] a_parentThread the parent thread
      /// --------------------------------------------------------------------
      public abstract void reportResults(CMyWorkerThread a_parentThread);

      /// --------------------------------------------------------------------
      /// \brief get the item causing the error
      /// \return item string
      /// --------------------------------------------------------------------
      public abstract string getErrorItem();
   }

   #endregion

   #region event classes

   /// ***********************************************************
   /// <summary>
   /// class for the communication adapter error event
   /// </summary>
   /// ***********************************************************
   public class CErrorEventArg: EventArgs, IErrorEventArg
   {
      /// <summary>
      /// Item and text are copied from the failing command when the error happens.
      /// </summary>
      private string m_strError;
      private string m_strItem;

      /// -----------------------------------------------------------------------
      /// \brief default constructor
      /// \param [in] a_strItem name of item causing the error
      /// \param [in] a_strError error string
      /// -----------------------------------------------------------------------
      internal CErrorEventArg(string a_strItem, string a_strError)
      {
         m_strItem = a_strItem;
         m_strError = a_strError;
      }

      #region accessors

      /// --------------------------------------------------------------------
      /// \brief accessor for error-string
      /// --------------------------------------------------------------------
      public string error
      {
         get { return m_strError; }
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for item-string
      /// --------------------------------------------------------------------
      public string item
      {
         get { return m_strItem; }
      }

      #endregion
   }

   #endregion
}
