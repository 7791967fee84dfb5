/*
 * Reads one device item and passes its text value to a callback. executeCommand starts an
 * asynchronous group read under a new GUID name and blocks until the parameter's processed event
 * signals. It then clears the group and either stores the data or records an error text and
 * rethrows. reportResults wraps the item and data in a CReadItemEventArg and calls readResult,
 * through the invoke object when one is set and directly otherwise. CReadItemEventArg parses the
 * raw string into int or double on each access.
 */
using System;
using System.Threading;
using System.Globalization;

using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   #region commands

   /// -----------------------------------------------------------------------
   /// \brief result event args class for read item
   /// -----------------------------------------------------------------------
   public class CReadItemEventArg: EventArgs, IReadItemEventArg
   {
      #region member variables

      /// <summary>
      /// Raw text as read from the device. It is parsed on each numeric access and never cached.
      /// </summary>
      private string m_strResult;
      private string m_strItem;

      #endregion

      /// -----------------------------------------------------------------------
      /// \brief constructor for recieving the event
      /// \param [in] a_strItem item that was read
      /// \param [in] a_strResult result string
      /// -----------------------------------------------------------------------
      internal CReadItemEventArg(string a_strItem, string a_strResult)
      {
         m_strResult = a_strResult;
         m_strItem = a_strItem;
      }

      #region accessors

      /// --------------------------------------------------------------------
      /// \brief accessor for value
      /// --------------------------------------------------------------------
      public string Value
      {
         get
         {
            return m_strResult;
         }
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for value
      /// --------------------------------------------------------------------
      public int intValue
      {
         get
         {
            // A hex prefix is matched case-insensitively, so "0x1F" and "0X1f" both yield 31.
            // Convert.ToInt32 with base 16 reads eight digits with the top bit set as negative, so
            // "0xFFFFFFFF" gives -1.
            if (m_strResult.ToLowerInvariant().StartsWith("0x"))
            {
               return Convert.ToInt32(m_strResult.Substring(2), 16);
            }
            // Non-hex text goes through doubleValue and is rounded half away from zero.
            double value = doubleValue;
            if (value >= 0)
            {
               // For example, 2.5 + 0.5 = 3.0 gives 3, and 2.4 + 0.5 = 2.9 truncates to 2.
               return (int)(value + 0.5);
            }
            else
            {
               // For example, -2.5 - 0.5 = -3.0 gives -3, and -2.4 - 0.5 = -2.9 truncates to -2.
               return (int)(value - 0.5);
            }
         }
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for value
      /// --------------------------------------------------------------------
      public double doubleValue
      {
         get
         {
            // A comma is taken as the decimal separator, so "3,14" parses as 3.14. Text with a
            // comma as thousands separator, like "1,234.5", becomes "1.234.5" and fails to parse.
            return Double.Parse(m_strResult.Replace(",", "."), CultureInfo.InvariantCulture);
         }
      }

      /// --------------------------------------------------------------------
      /// \brief accessor for an item
      /// --------------------------------------------------------------------
      public string item
      {
         get { return m_strItem; }
      }

      #endregion
   }

   /// **********************************************************************
   /// <summary>
   /// command to read one item, the command itself is composed and should not
   /// be changed
   /// </summary>
   /// **********************************************************************
   class CReadItemCommand: CEasyCommunicationCommand
   {
      #region member variables

      /// --------------------------------------------------------------------
      /// \brief event handler for the return of thread
      /// --------------------------------------------------------------------
      public ReadResultEventHandler readResult;

      /// --------------------------------------------------------------------
      /// \brief invoke object used for reporting the result
      /// --------------------------------------------------------------------
      private IInvokeObject m_invokeObject;
      private string m_strItem;
      private string m_strLanguage = "eng";
      private string m_strData;
      /// <summary>
      /// Starts empty so the catch in executeCommand can tell whether a device error text was
      /// already stored.
      /// </summary>
      private string m_strErrorMessage = "";

      /// <summary>
      /// Set by the processed callback and consumed by the single WaitOne in executeCommand.
      /// </summary>
      private AutoResetEvent m_ReadedEvent = new AutoResetEvent(false);

      #endregion

      #region accessors

      /// --------------------------------------------------------------------
      /// \brief setter for invokeobject
      /// --------------------------------------------------------------------
      public IInvokeObject invokeObject
      {
         set
         {
            m_invokeObject = value;
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief gets the error item, that was read
      /// \return item string
      /// -----------------------------------------------------------------------
      public override string getErrorItem()
      {
         return m_strItem;
      }
  
      #endregion

      #region constructor

      /// -----------------------------------------------------------------------
      /// \brief constructor for the read item command
      /// \param [in] a_strItem item that should be read
      /// \param [in] a_strLanguage used language
      /// -----------------------------------------------------------------------
      internal CReadItemCommand(string a_strItem, string a_strLanguage)
      {
         m_strItem = a_strItem;
         m_strLanguage = a_strLanguage;
      }
      #endregion

      #region functions

      /// -----------------------------------------------------------------------
      /// \brief the function will be called by the thread
      /// -----------------------------------------------------------------------
      public override void executeCommand(ISdcBaseGUI a_SdcBaseGUI)
      {
         try
         {
            // A fresh GUID names the group, so clearGroup later removes only this read's group.
            Guid guid = Guid.NewGuid();
            CNotifyReadWriteParameter rwParameter = new CNotifyReadWriteParameter();
            rwParameter.id = m_strItem;
            // The handler is attached before the read starts, so a quick notification cannot be
            // missed.
            rwParameter.parameterProcessedEvent += new EventHandler(rwParameter_parameterProcessedEvent);
            a_SdcBaseGUI.remoteClientConnection.readGroupAsync(guid.ToString(), new CReadWriteParameter[] { rwParameter });
            // Waits without a timeout. The worker thread stays here until the processed event
            // fires.
            m_ReadedEvent.WaitOne();
            // The group is cleared before the error check, so it is released on both the success
            // and the error path.
            a_SdcBaseGUI.remoteClientConnection.clearGroup(guid.ToString());
            if ( rwParameter.errorEnum != RWParameterErrorEnum.RPEE_OK )
            {
               m_strErrorMessage = a_SdcBaseGUI.getParameterErrorText(rwParameter);
               // The bare exception only routes control to the catch, which keeps the device text
               // because it is non-empty.
               throw new Exception();
            }
            m_strData = rwParameter.data;
         }
         catch (Exception e)
         {
            // Only failures without a device text, such as connection exceptions, use the
            // exception's own message.
            if (String.IsNullOrEmpty(m_strErrorMessage))
            {
               m_strErrorMessage = e.Message;
            }
            // Rethrown so the worker loop's catch clears the queue and reports getErrorText
            // through the error event.
            throw;
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief event callback for processed event
      /// -----------------------------------------------------------------------
      void rwParameter_parameterProcessedEvent(object sender, EventArgs e)
      {
         // Runs on whichever thread raises the processed event, and releases the wait in
         // executeCommand.
         m_ReadedEvent.Set();
      }

      /// --------------------------------------------------------------------
      /// \brief returns the error text
      /// --------------------------------------------------------------------
      public override string getErrorText()
      {
         return m_strErrorMessage;
      }

      /// -----------------------------------------------------------------------
      /// \brief reports the results to the parent thread
      /// \param [in] a_parentThread the parent thread
      /// -----------------------------------------------------------------------
      public override void reportResults(CMyWorkerThread a_parentThread)
      {
         // With no handler, the read result is dropped without error.
         if (readResult != null)
         {
            try
            {
               if (m_invokeObject != null)
               {
                  // The handler runs through the invoke object. Without one, the next branch runs
                  // it directly on the worker thread.
                  m_invokeObject.invoke(readResult, new Object[] { this, new CReadItemEventArg(m_strItem, m_strData) });
               }
               else
               {
                  readResult(this, new CReadItemEventArg(m_strItem, m_strData));
               }
            }
            catch (Exception e)
            {
               // A throwing handler's message replaces the stored text. Rethrowing makes the
               // worker treat the read as failed.
               m_strErrorMessage = e.Message;
               throw;
            }
         }
      }

      #endregion
   }

   #endregion
}
