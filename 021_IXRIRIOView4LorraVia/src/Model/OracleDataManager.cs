/*
 * Reads export data records from an Oracle table through System.Data.OracleClient. The constructor
 * only builds the connection; Connect must open it before any query, and Disconnect or Dispose
 * release it. Each fetched row becomes a RenvirexExportDataRecord that maps every column name to
 * the value's string form. Lookups by serial number use TableName, lookups by order number always
 * query ifsapp.trosap_tab, and GetDataRecords streams the whole table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Data.OracleClient;
using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia.Model
{
    public class OracleDataManager : IDataManager, IDisposable
    {
        /// <summary>
        /// Column names of the Oracle table; only the serial and shop order names are used here, in
        /// WHERE clauses.
        /// </summary>
        internal const String DEVICE_TYPE_COLUMN_NAME = @"DEVICE_TYPE";
        internal const String FIRMWARE_COLUMN_NAME = @"FIRMWARE";
        internal const String CUSTOMER_ORDER_POSITION_COLUMN_NAME = @"CO_POS";
        internal const String SERIAL_NUMBER_COLUMN_NAME = @"SERIALNO";
        internal const String SHOP_ORDER_COLUMN_NAME = @"SHOPORDER";
        internal const String TAG_NUMBER_COLUMN_NAME = @"TAGNO";

        public OracleConnection Connection { get; }
        public String TableName { get; }

        /// <summary>
        /// IPAddress.Parse throws FormatException when the credentials hold no valid address,
        /// before any connection object exists.
        /// </summary>
        [DebuggerStepThrough]
        public OracleDataManager(OracleDataManagerCredentials a_credentials)
            : this(IPAddress.Parse(a_credentials.IPAddress), a_credentials.PortNumber, a_credentials.ServiceName, a_credentials.UserName, a_credentials.Password, a_credentials.TableName)
        { }
        public OracleDataManager(IPAddress a_ipAddress, Int32 a_portNumber, String a_serviceName, String a_userName, String a_password, String a_tableName = @"ifsapp.trovis_tab")
        {
            // The connection string uses an inline descriptor with host, port and service name, so
            // no named alias has to be resolved. User name and password are embedded as given.
            var conString = $"Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={a_ipAddress})(PORT={a_portNumber}))(CONNECT_DATA=(SERVICE_NAME={a_serviceName})));User Id={a_userName};Password={a_password};";
            this.Connection = new OracleConnection(conString);
            this.TableName = a_tableName;
        }

        public void Connect()
        {
            this.Connection.Open();
            // IsConnected becomes true only after Open succeeds; a failed Open leaves it
            // unchanged.
            this.IsConnected = true;
        }

        public void Disconnect()
        {
            this.Connection?.Close();
            this.IsConnected = false;
        }

        [DebuggerStepThrough]
        public IRenvirexExportDataRecord GetDataRecordByOrderNumber(Int32 a_orderNumber)
        {
            return this.GetDataRecord($@"SELECT * FROM ifsapp.trosap_tab WHERE {OracleDataManager.SHOP_ORDER_COLUMN_NAME} = {a_orderNumber}");
        }

        [DebuggerStepThrough]
        public IRenvirexExportDataRecord GetDataRecordBySerialNumber(Int32 a_serialNumber)
        {
            // The number is interpolated directly into the SQL text; as an Int32 it can only
            // contribute digits and a minus sign.
            return this.GetDataRecord($@"SELECT * FROM {this.TableName} WHERE {OracleDataManager.SERIAL_NUMBER_COLUMN_NAME} = {a_serialNumber}");
        }

        public Boolean IsConnected { get; private set; }

        public void Dispose()
        {
            this.Connection.Dispose();
        }

        /// <summary>
        /// Expects zero or one matching row. No row gives an empty record built from null, one row
        /// gives a record of that row, and a second row throws DataException.
        /// </summary>
        private RenvirexExportDataRecord GetDataRecord(String a_sqlString)
        {
            using (OracleCommand dataRecordCommand = new OracleCommand())
            {
                dataRecordCommand.Connection = this.Connection;
                dataRecordCommand.CommandText = a_sqlString;
                dataRecordCommand.CommandType = System.Data.CommandType.Text;

                using (OracleDataReader dataReader = dataRecordCommand.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        SortedList<String, String> databaseData = new SortedList<String, String>(dataReader.FieldCount);

                        while (dataReader.Read())
                        {
                            // After the first row the list is non-empty, so reaching a second row
                            // trips this check.
                            if (databaseData.Count > 0)
                            {
                                throw new System.Data.DataException(@"There may only one data record!");
                            }

                            for (Int32 i = 0; i < dataReader.FieldCount; i++)
                            {
                                String columnName = dataReader.GetName(i);
                                Object columnValue = dataReader.GetValue(i);

                                // Values are stored as strings, so a database null becomes an
                                // empty string. SortedList.Add throws if the result set repeats a
                                // column name.
                                databaseData.Add(columnName, columnValue.ToString());
                            }
                        }

                        return new RenvirexExportDataRecord(databaseData);
                    }
                }

                return new RenvirexExportDataRecord(null);
            }
        }

        /// <summary>
        /// Runs lazily as an iterator: the query executes on the first MoveNext. The command and
        /// reader stay open until enumeration finishes or the enumerator is disposed, so the
        /// connection must stay open for that whole time.
        /// </summary>
        public IEnumerable<RenvirexExportDataRecord> GetDataRecords()
        {
            using (OracleCommand dataRecordCommand = new OracleCommand())
            {
                dataRecordCommand.Connection = this.Connection;
                dataRecordCommand.CommandText = @"SELECT * FROM " + this.TableName;
                dataRecordCommand.CommandType = System.Data.CommandType.Text;

                using (OracleDataReader dataReader = dataRecordCommand.ExecuteReader())
                {
                    if (dataReader.HasRows)
                    {
                        while (!dataReader.IsClosed && dataReader.Read())
                        {
                            SortedList<String, String> databaseData = new SortedList<String, String>(dataReader.FieldCount);

                            for (Int32 i = 0; i < dataReader.FieldCount; i++)
                            {
                                String columnName = dataReader.GetName(i);
                                Object columnValue = dataReader.GetValue(i);

                                databaseData.Add(columnName, columnValue.ToString());
                            }

                            yield return new RenvirexExportDataRecord(databaseData);
                        }
                    }
                }
            }
        }
    }
}
