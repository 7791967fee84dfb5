using System;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model;

namespace IXRIRIO.View4.LorraVia.Services
{
  /// <summary> This is a data manager service class. </summary>
  public class DataManagerService : IDataManagerService, IDisposable
  {
    /// <summary> The data manager instance. </summary>
    private IDataManager m_dataManager;

    /// <summary> Gets or sets the data manager. </summary>
    /// <value> The data manager. </value>
    internal IDataManager DataManager
    {
      get { return m_dataManager; }
      set
      {
        // Null is rejected so that the connection members can dereference m_dataManager without
        // checks.
        if (value == null)
        {
          throw new ArgumentNullException("The IDataManager argument may not be null!");
        }
        else if (object.ReferenceEquals(value, m_dataManager) == false)
        {
          // The service owns its data manager, so the previous one is disposed when it is
          // replaced; assigning the same instance again does nothing.
          if (m_dataManager is IDisposable)
          {
            ((IDisposable)m_dataManager).Dispose();
          }
          m_dataManager = value;
        }
      }
    }

    /// <summary> Closes the database connection. </summary>
    public void CloseDatabaseConnection()
    {
      // This throws if no data manager has been assigned yet.
      if (m_dataManager.IsConnected)
      {
        m_dataManager.Disconnect();
      }
    }

    /// <summary> Gets the data record. </summary>
    /// <value> The data record. </value>
    public IRenvirexExportDataRecord DataRecord { get; private set; }

    /// <summary> Event which is raised when a new <see cref="IDataRecord"/> instance was loaded. </summary>
    public event EventHandler DataRecordLoaded;

    /// <summary> Gets a data record by serial number. </summary>
    /// <param name="a_serialNumber"> The serial number. </param>
    /// <returns> The <see cref="IDataRecord"/> instance. </returns>
    public IRenvirexExportDataRecord GetDataRecord(int a_serialNumber)
    {
      // Each load replaces the record, and the old one is disposed first; this assumes every
      // record implements IDisposable.
      if (DataRecord != null)
      {
        ((IDisposable)DataRecord).Dispose();
      }
      // The connection is opened lazily, so a load works even if no connection activity ran
      // earlier.
      if (IsDatabaseConnectionAvailable == false)
      {
        OpenDatabaseConnection();
      }
      DataRecord = m_dataManager.GetDataRecordBySerialNumber(a_serialNumber);
      // Subscribers run synchronously before the caller receives the new record.
      DataRecordLoaded?.Invoke(this, EventArgs.Empty);
      return DataRecord;
    }

    /// <summary> Gets the flag which indicates if the database connection is available. </summary>
    /// <value> The <c>true</c> if connection is available; otherwise, <c>false</c>. </value>
    public bool IsDatabaseConnectionAvailable
    {
      get { return m_dataManager != null && m_dataManager.IsConnected; }
    }

    /// <summary> Opens the database connection. </summary>
    public void OpenDatabaseConnection()
    {
      if (m_dataManager.IsConnected == false)
      {
        m_dataManager.Connect();
      }
    }

    /// <summary> Disposes the service. </summary>
    public void Dispose()
    {
      if (m_dataManager is IDisposable)
      {
        ((IDisposable)m_dataManager).Dispose();
      }
    }

  }
}
