using System;
using System.Threading;

using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   /// -----------------------------------------------------------------------
   /// \brief result event args class for write Item
   /// -----------------------------------------------------------------------
   public class CWriteItemEventArg: EventArgs, IWriteItemEventArg
   {

      #region member variables

      private string m_strItem;

      #endregion

      #region constructor

      /// -----------------------------------------------------------------------
      /// \brief constructor for recieving the event
      /// \param [in] a_strItem item that was written
      /// -----------------------------------------------------------------------
      internal CWriteItemEventArg(string a_strItem)
      {
         m_strItem = a_strItem;
      }

      #endregion

      #region accessors

      /// --------------------------------------------------------------------
      /// \brief accessor for an item
      /// --------------------------------------------------------------------
      public string item
      {
         get
         {
            return m_strItem;
         }
      }

      #endregion

   }

   #region commands

   /// **********************************************************************
   /// <summary>
   /// command for write an item in the given desciption
   /// </summary>
   /// **********************************************************************
   class CWriteItemCommand: CEasyCommunicationCommand
   {

      #region member variables


      /// --------------------------------------------------------------------
      /// \brief the item to write with hardware write precedures
      /// --------------------------------------------------------------------
      private string m_strItem;

      /// --------------------------------------------------------------------
      /// \brief the data to be written
      /// --------------------------------------------------------------------
      private string m_strData;

      /// --------------------------------------------------------------------
      /// \brief language needed for some action
      /// --------------------------------------------------------------------
      private string m_strLanguage;

      

      /// <summary>
      /// Signalled by the processed callback. The wait has no timeout, so a write that never
      /// completes blocks the worker.
      /// </summary>
      private AutoResetEvent m_WritedEvent = new AutoResetEvent(false);
      #endregion

      public WriteResultEventHandler writeResult;

      /// <summary>
      /// Empty until the device returns an error or an exception is caught.
      /// </summary>
      private string m_strErrorMessage = "";

      /// --------------------------------------------------------------------
      /// \brief invoke object used for reporting the result
      /// --------------------------------------------------------------------
      private IInvokeObject m_invokeObject;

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
      /// \brief gets the error item, that was wrote
      /// \return item string
      /// -----------------------------------------------------------------------
      public override string getErrorItem()
      {
         return m_strItem;
      }

      #endregion

      #region constructor

      /// -----------------------------------------------------------------------
      /// \brief constructor with all needed variables
      /// \param [in] a_strItem item to write
      /// \param [in] a_strData data to write
      /// -----------------------------------------------------------------------
      internal CWriteItemCommand(string a_strItem, string a_strData, string a_strLanguage)
      {
         m_strItem = a_strItem;
         m_strData = a_strData;
         m_strLanguage = a_strLanguage;
      }

      #endregion

      #region functions

      /// -----------------------------------------------------------------------
      /// \brief will be called for executing the command
      /// -----------------------------------------------------------------------
      public override void executeCommand(ISdcBaseGUI a_SdcBaseGUI)
      {
         try
         {
            // A new group id for each write, cleared again once the write is processed.
            Guid guid = Guid.NewGuid();

            CNotifyReadWriteParameter rwParameter = new CNotifyReadWriteParameter();
            rwParameter.id = m_strItem;
            rwParameter.data = m_strData;
            rwParameter.parameterProcessedEvent += new EventHandler(rwParameter_parameterProcessedEvent);

            // Sends the data as a string; the numeric overloads format it with the invariant
            // culture first.
            a_SdcBaseGUI.remoteClientConnection.writeGroupAsync(guid.ToString(), new CReadWriteParameter[] { rwParameter });
            m_WritedEvent.WaitOne();
            // The group is released before the error check, so a failed write does not leave it
            // registered.
            a_SdcBaseGUI.remoteClientConnection.clearGroup(guid.ToString());
            if (rwParameter.errorEnum != RWParameterErrorEnum.RPEE_OK)
            {
               m_strErrorMessage = a_SdcBaseGUI.getParameterErrorText(rwParameter);
               // Throws with the device error text already stored, so the catch keeps that text.
               throw new Exception();
            }
         }
         catch (Exception e)
         {
            if (String.IsNullOrEmpty(m_strErrorMessage))
            {
               m_strErrorMessage = e.Message;
            }
            throw;
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief event callback for processed event
      /// -----------------------------------------------------------------------
      void rwParameter_parameterProcessedEvent(object sender, EventArgs e)
      {
         m_WritedEvent.Set();
      }
      #endregion

      #region methods

      /// --------------------------------------------------------------------
      /// \brief returns any occurred error text, returns null if there is no error
      /// \return error string
      /// --------------------------------------------------------------------
      public override string getErrorText()
      {
         return m_strErrorMessage;
      }

      /// -----------------------------------------------------------------------
      /// \brief report the result to the parent thread
      /// \param [in] a_parentThread the parent thread
      /// -----------------------------------------------------------------------
      public override void reportResults(CMyWorkerThread a_parentThread)
      {
         if (writeResult != null)
         {
            try
            {
               if (m_invokeObject != null)
               {
                  // Reports only the item name; the written value is not passed back.
                  m_invokeObject.invoke(writeResult, new Object[] { this, new CWriteItemEventArg(m_strItem) });
               }
               else
               {
                  writeResult(this, new CWriteItemEventArg(m_strItem));
               }
            }
            catch (Exception e)
            {
               // A handler failure counts as a write failure, so a synchronous write returns
               // false.
               m_strErrorMessage = e.Message;
               throw;
            }
         }
      }

      #endregion
   }

   #endregion
}
