using System;

namespace IXRIRIO.CommunicationUtils.Exceptions
{
	/// <summary>
	/// The peer stopped answering; source is the object that noticed it.
	/// </summary>
	public class CConnectionLostException : Exception
	{
		public object source { get; private set; }

		public CConnectionLostException(object a_source)
			: base("The connection was lost.")
		{
			source = a_source;
		}
	}

	/// <summary>
	/// A stream was opened twice.
	/// </summary>
	public class CStreamAlreadyOpenException : Exception
	{
		public object source { get; private set; }

		public CStreamAlreadyOpenException(object a_source)
			: base("The stream is already open.")
		{
			source = a_source;
		}
	}

	/// <summary>
	/// A stream was used or closed while not open.
	/// </summary>
	public class CStreamNotOpenException : Exception
	{
		public object source { get; private set; }

		public CStreamNotOpenException(object a_source)
			: base("The stream is not open.")
		{
			source = a_source;
		}
	}

	/// <summary>
	/// A read found no more data in the input buffer.
	/// </summary>
	public class CNotEnoughDataException : Exception
	{
		public object source { get; private set; }

		public CNotEnoughDataException(object a_source)
			: base("Not enough data in the input buffer.")
		{
			source = a_source;
		}
	}
}
