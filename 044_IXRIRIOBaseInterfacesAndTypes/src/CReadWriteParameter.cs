namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// One parameter of a group read or write, updated in place by the communication;
	/// timeStamp 0 means not done yet.
	/// </summary>
	public class CReadWriteParameter
	{
		public string id { get; set; }
		public string data { get; set; }
		public RWParameterErrorEnum errorEnum { get; set; }
		public string errorText { get; set; }
		public virtual long timeStamp { get; set; }

		/// <summary>
		/// errorEnum as a whole: hasError unless it is success.
		/// </summary>
		public TRWParameterError error
		{
			get { return new TRWParameterError { hasError = errorEnum != RWParameterErrorEnum.SUCCESS }; }
		}
	}

	public struct TRWParameterError
	{
		public bool hasError;
	}
}
