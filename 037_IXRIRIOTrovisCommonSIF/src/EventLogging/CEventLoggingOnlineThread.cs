/*
 * Polls an event-logging total counter in a loop and, when the counter rises, reads the new
 * entries through a second cyclic read group. The counter group is registered on the first pass,
 * and its sample is checked every two seconds. With no read pending, a newer and larger counter
 * builds one read parameter per communication item from the parent and registers them. While a
 * read is pending, each good sample not yet handled goes to the parent's event data and the GUI is
 * refreshed, until all parameters are in. A counter rise during a read discards the partial read,
 * and on exit the registered groups are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommunicationUtils;

namespace IXRIRIO.TrovisCommonSIF.EventLogging
{
  internal class CEventLoggingOnlineThread : CMyWorkerThread
  {
    private CEventLoggingSif m_parentSif = null;
    private IClientConnection m_protocolAdapter = null;
    /// <summary>
    /// Pause in milliseconds between polling passes, also used after a caught
    /// CGetLastErrorException.
    /// </summary>
    private const int SLEEP_TIME = 2000;

    /**
     * Constructor
     */
    public CEventLoggingOnlineThread ( IClientConnection a_protocolAdapter, CEventLoggingSif a_parentSif )
    {
      m_parentSif = a_parentSif;
      m_protocolAdapter = a_protocolAdapter;
    }//CEventLoggingOnlineThread

    /**
     * The actual thread procedure.
     */
    protected override int workerMain ()
    {
      // The counter group gets a new GUID on each run, while the data group uses a fixed name
      // shared by the register and clear calls.
      string totalCounterGroupID = Guid.NewGuid ().ToString ();
      string dataGroupID = "eventLoggingGroup";
      IList<CReadWriteParameter> initialReadWriteParameterList = new List<CReadWriteParameter> ();
      IList<CReadWriteParameter> dataReadWriteParameterList = new List<CReadWriteParameter> ();

      bool bRegisterTotalCounterGroup = true;
      bool bDataReadingPending = false;

      // Counter and sample time of the last committed read; a new read starts only when a sample
      // exceeds both.
      int totalCounterForReading = 0;
      long timeStampForReading = 0L;
      List<TEventLoggingCommunicationItem> communicationItems = new List<TEventLoggingCommunicationItem> ();
      List<CReadWriteParameter> readCompleted = new List<CReadWriteParameter> ();

      // Counter and sample time captured when the pending read started; they detect new events
      // arriving during the read and confirm its commit.
      int totalCounterForError = 0;
      long timeStampForError = 0L;

      while ( !m_bTerminate )
      {
        try
        {
          if ( bRegisterTotalCounterGroup )
          {
            CNotifyReadWriteParameter notifyParameter = new CNotifyReadWriteParameter ();
            notifyParameter.id = m_parentSif.eventLoggingConfiguration.totalCounterObjectID;
            initialReadWriteParameterList.Add ( notifyParameter );
            m_protocolAdapter.readGroupCyclicRegister ( totalCounterGroupID, initialReadWriteParameterList.Distinct ().ToList () );
            bRegisterTotalCounterGroup = false;
          }

          foreach ( var item in initialReadWriteParameterList )
          {
            // Only samples with a nonzero time stamp, no error and the counter's id are evaluated.
            if ( item.timeStamp != 0L )
            {
              if ( !item.error.hasError && item.id == m_parentSif.eventLoggingConfiguration.totalCounterObjectID )
              {
                int totalCounter = 0;
                // A non-numeric value leaves totalCounter at 0, which never exceeds
                // totalCounterForReading, so no new read starts from it.
                int.TryParse ( item.data, out totalCounter );

                if ( bDataReadingPending )
                {
                  // Example: the read started at counter 15 and a sample of 17 arrives, so the
                  // partial read is dropped, consistency is cleared and the next pass starts again
                  // from totalCounterForReading.
                  if ( totalCounterForError < totalCounter )
                  {
                    bDataReadingPending = false;

                    m_parentSif.bDataConsistence = false;
                    dataReadWriteParameterList.Clear ();
                    communicationItems.Clear ();
                    readCompleted.Clear ();
                    m_protocolAdapter.clearGroup ( dataGroupID );
                    m_parentSif.gui?.clearData ();
                  }
                  else
                  {
                    foreach ( var parameter in dataReadWriteParameterList )
                    {
                      if ( parameter.timeStamp != 0L )
                      {
                        // readCompleted stops a parameter from being processed twice, since the
                        // same sample is seen on every pass.
                        if ( !parameter.error.hasError && !readCompleted.Contains ( parameter ) )
                        {
                          // Each parameter is matched back to its communication item by the
                          // readString used as its id.
                          m_parentSif.eventLoggingData.processAndSetData ( communicationItems.First ( a => a.readString == parameter.id ), parameter.data, true );
                          readCompleted.Add ( parameter );
                          m_parentSif.gui?.updateData ();
                        }
                      }
                    }

                    if ( readCompleted.Count == dataReadWriteParameterList.Count )
                    {
                      m_parentSif.setArbitraryMessage ( EventLoggingStatusBarArbitraryMessages.ReadingSuccess );

                      // The read is committed only if the counter still equals its value when the
                      // read started and a newer sample confirms it. Otherwise the read, its items
                      // and the pending flag are kept for the next pass.
                      if ( totalCounterForError == totalCounter && timeStampForError < item.timeStamp )
                      {
                        communicationItems.Clear ();
                        readCompleted.Clear ();

                        m_protocolAdapter.clearGroup ( dataGroupID );

                        dataReadWriteParameterList.Clear ();
                        m_parentSif.bDataConsistence = true;
                        bDataReadingPending = false;

                        totalCounterForReading = totalCounter;
                        timeStampForReading = item.timeStamp;
                      }
                    }
                    else
                    {
                      // During a partial read, consistency is reported as true while the counter
                      // has not moved since the read started.
                      if ( totalCounterForError == totalCounter && timeStampForError <= item.timeStamp )
                        m_parentSif.bDataConsistence = true;
                    }
                  }
                }
                else if ( ( timeStampForReading < item.timeStamp ) && ( totalCounterForReading < totalCounter ) )
                {
                  // With no stored event data, the read starts from counter 0 instead of the last
                  // committed counter.
                  if ( m_parentSif.eventLoggingData.isEventLoggingDataEmpty )
                  {
                    totalCounterForReading = 0;
                  }

                  // Example: last committed counter 10 and new sample 15 give
                  // getCommunicationItems(fields, 15, 10); with empty data the call is (fields,
                  // 15, 0).
                  communicationItems = m_parentSif.getCommunicationItems ( m_parentSif.eventLoggingConfiguration.eventLoggingFields, totalCounter,
                    totalCounterForReading );

                  if ( communicationItems.Count > 0 )
                  {
                    foreach ( var communicationItem in communicationItems )
                    {
                      CReadWriteParameter dataReadingParameter = new CReadWriteParameter ();
                      dataReadingParameter.id = communicationItem.readString;
                      dataReadWriteParameterList.Add ( dataReadingParameter );
                    }

                    totalCounterForError = totalCounter;
                    timeStampForError = item.timeStamp;
                    bDataReadingPending = true;

                    m_protocolAdapter.readGroupCyclicRegister ( dataGroupID, dataReadWriteParameterList.Distinct ().ToList () );
                    m_parentSif.setArbitraryMessage ( EventLoggingStatusBarArbitraryMessages.Reading );
                  }
                  else
                  {
                    // No read is marked pending here, so a later newer sample tries again.
                    m_parentSif.setArbitraryMessage ( EventLoggingStatusBarArbitraryMessages.DataError );
                  }
                }
              }
            }
          }
        }
        catch ( CGetLastErrorException )
        {
          // The registration flag and read state are kept through the exception, so the next pass
          // resumes from the same point.
          sleep ( SLEEP_TIME );
          continue;
        }

        sleep ( SLEEP_TIME );
      }

      // Errors during cleanup are ignored so the thread still returns 0.
      try
      {
        m_protocolAdapter.clearGroup ( totalCounterGroupID );

        // The data group is only registered while a read is pending, so it is only cleared then.
        if ( bDataReadingPending )
          m_protocolAdapter.clearGroup ( dataGroupID );
      }
      catch ( Exception )
      {
      }

      return 0;
    } // workerMain
  } // CEventLoggingOnlineThread
}
