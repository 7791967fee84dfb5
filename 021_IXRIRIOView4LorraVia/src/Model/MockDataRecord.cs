/*
 * Export data record that also carries a description, set once from the constructor alongside the
 * database data.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model
{
    public class MockDataRecord : RenvirexExportDataRecord
    {
        public String Description { get; }

        public MockDataRecord(IDictionary<String, String> a_databaseData, String a_description)
            : base(a_databaseData)
        {
            this.Description = a_description;
        }
    }
}
