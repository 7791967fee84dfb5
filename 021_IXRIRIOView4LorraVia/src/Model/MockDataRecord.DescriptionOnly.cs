namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// Data record with a description only; it is shown through MockDataRecordViewModel.
    /// </summary>
    public class MockDataRecord
    {
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get;
            // The private setter lets callers outside this class only read the description.
            private set;
        }
    }
}
