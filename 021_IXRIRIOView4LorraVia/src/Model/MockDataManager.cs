/*
 * Stands in for the Oracle data manager by serving data records from an in-memory dictionary keyed
 * by serial number. The constructor preloads the dictionary from an XML table when the file
 * exists, and AddDataRecord extends it later. Connect and Disconnect only flip IsConnected.
 * Connect throws while SimulateDisruptedConnection is set, which lets callers exercise
 * connection-failure handling. Lookups never check the connection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.Common;
using IXRIRIO.Common.TypeExtensions;

namespace IXRIRIO.View4.LorraVia.Model
{
    public class MockDataManager : IDataManager
    {
        public Boolean SimulateDisruptedConnection { get; set; }

        /// <summary>
        /// Keys are serial numbers parsed as Int32, so the load or AddDataRecord throws on a serial
        /// number that is not a whole number or one that is already present.
        /// </summary>
        public Dictionary<Int32, IRenvirexExportDataRecord> DataRecordsBySerialNumber { get; } = new Dictionary<Int32, IRenvirexExportDataRecord>();

        public MockDataManager()
        {
            // In the LorraVia folder beside this assembly, as the mapping files and credentials;
            // without the file the manager starts empty.
            String mockDatabaseFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"LorraVia\MockDatabase.xml");
            if (System.IO.File.Exists(mockDatabaseFileName))
            {
                TurboDataSet.CTurboDataSet turboDataSet = new TurboDataSet.CTurboDataSet();
                turboDataSet.readXml(mockDatabaseFileName);

                TurboDataSet.CTurboDataTable renvirexExportDatatable = turboDataSet.getTable(@"RenvirexExport");

                // Each row of the RenvirexExport table becomes one MockDataRecord holding six
                // fixed columns plus a description. Column positions are looked up by name for
                // every row.
                renvirexExportDatatable.foreachRowDo((String[] a_dataRecord) =>
                {
                    // Mandatory parameters
                    String shopOrder = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"SHOPORDER")];
                    String serialNumber = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"SERIALNO")];

                    MockDataRecord mockDataRecord = new MockDataRecord(new SortedList<String, String>()
                    {
                        [@"DEVICE_TYPE"] = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"DEVICE_TYPE")],
                        [@"FIRMWARE"] = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"FIRMWARE")],
                        [@"SERIALNO"] = serialNumber,
                        [@"SHOPORDER"] = shopOrder,
                        [@"CO_POS"] = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"CO_POS")],
                        [@"TAGNO"] = a_dataRecord[renvirexExportDatatable.indexOfColumn(@"TAGNO")]
                    }, a_dataRecord[renvirexExportDatatable.indexOfColumn(@"DATA_RECORD_DESCRIPTION")]);

                    this.DataRecordsBySerialNumber.Add(Int32.Parse(serialNumber), mockDataRecord);
                });
            }
        }

        public void Connect()
        {
            if (this.SimulateDisruptedConnection)
            {
                throw new InvalidOperationException(@"The data manager connection is disrupted!");
            }

            this.IsConnected = true;
        }

        public void Disconnect()
        {
            this.IsConnected = false;
        }

        public IRenvirexExportDataRecord GetDataRecordByOrderNumber(Int32 a_orderNumber)
        {
            // Returns an empty record built from null data for every order number; no stored
            // record is consulted.
            return new RenvirexExportDataRecord(null);
        }

        public IRenvirexExportDataRecord GetDataRecordBySerialNumber(Int32 a_serialNumber)
        {
            // For an unknown serial number FirstOrDefault yields a default pair whose Value is
            // null, so the caller gets an empty record instead of null.
            return this.DataRecordsBySerialNumber.FirstOrDefault(a_kvp => a_kvp.Key == a_serialNumber).Value ?? new RenvirexExportDataRecord(null);
        }

        public Boolean IsConnected { get; private set; }

        public void AddDataRecord(IRenvirexExportDataRecord a_dataRecord)
        {
            if (a_dataRecord == null)
            {
                throw new ArgumentNullException("The data record may not be null!");
            }

            this.DataRecordsBySerialNumber.Add(Int32.Parse(a_dataRecord.SerialNumber), a_dataRecord);
        }
    }
}
