using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    /// <summary>
    /// The <see cref="MockDataRecordViewModel"/> class.
    /// </summary>
    public class MockDataRecordViewModel : RenvirexExportDataRecordViewModel
    {
        public string Description
        {
            // DataRecord must be the MockDataRecord given to the constructor. Any other record
            // type throws InvalidCastException here.
            get { return ((MockDataRecord)this.DataRecord).Description; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MockDataRecordViewModel"/> class
        /// with the desired values.
        /// </summary>
        /// <param name="a_mockDataRecord">
        /// The mock data record.
        /// </param>
        /// <param name="a_exportService">
        /// The export service.
        /// </param>
        public MockDataRecordViewModel(MockDataRecord a_mockDataRecord, IExportService a_exportService) : base(a_mockDataRecord, a_exportService)
        {
        }
    }
}
