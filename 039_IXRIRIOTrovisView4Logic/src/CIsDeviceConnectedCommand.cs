using System;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisView4Logic
{
   #region commands

   /// **********************************************************************
   /// <summary>
   /// command to check whether the device is connected
   /// </summary>
   /// **********************************************************************
   class CIsDeviceConnectedCommand: CEasyCommunicationCommand
   {
      /// <summary>
      /// Both flags are written on the worker thread and read by the caller that is polling, which
      /// is why they are volatile.
      /// </summary>
      private volatile bool m_bDone;
      private volatile bool m_bResult;

      /// -----------------------------------------------------------------------
      /// \brief default constructor
      /// -----------------------------------------------------------------------
      internal CIsDeviceConnectedCommand()
      {
      }

      /// -----------------------------------------------------------------------
      /// \brief should return the error item, here is no item
      /// \return null
      /// -----------------------------------------------------------------------
      public override string getErrorItem()
      {
         return null;
      }


      /// -----------------------------------------------------------------------
      /// \brief should return any errors as string, but there is not error path
      /// \return null
      /// -----------------------------------------------------------------------
      public override string getErrorText()
      {
         return null;
      }

      #region accessors

      /// -----------------------------------------------------------------------
      /// \brief accessor for done flag
      /// -----------------------------------------------------------------------
      internal bool done
      {
         get
         {
            return m_bDone;
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief accessor for result flag
      /// -----------------------------------------------------------------------
      internal bool result
      {
         get
         {
            return m_bResult;
         }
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
            // Any exception from the connection query reads as "not connected", so this command
            // never reaches the worker's error path.
            m_bResult = a_SdcBaseGUI.remoteClientConnection.isDeviceConnected;
         }
         catch (Exception)
         {
            m_bResult = false;
         }
         finally
         {
            // The finally block guarantees the polling caller is released.
            m_bDone = true;
         }
      }

      /// -----------------------------------------------------------------------
      /// \brief report the result to the parent thread
      /// \param [in] a_parentThread the parent thread
      /// -----------------------------------------------------------------------
      public override void reportResults(CMyWorkerThread a_parentThread)
      {
      }

      #endregion
   }

   #endregion

}
