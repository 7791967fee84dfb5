using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// Result of reading or writing one parameter; one byte on the wire, combined with |= for a
	/// group. Each meaning has one value; the callers' several spellings of it are aliases.
	/// </summary>
	[Flags]
	public enum RWParameterErrorEnum : byte
	{
		SUCCESS = 0,
		SUCCESSFUL = SUCCESS,
		OK = SUCCESS,
		Ok = SUCCESS,
		RPEE_OK = SUCCESS,
		NoError = SUCCESS,
		noError = SUCCESS,

		/// <summary>
		/// The device or the link failed the request; errorText tells why.
		/// </summary>
		ERROR = 1,
		ERROR_UNKNOWN = ERROR,
		PARAMFAIL = ERROR,
		SPECIFIC_ERROR = ERROR,
		DeviceCommunicationError = ERROR,
		generalDeviceFail = ERROR,

		TIMEOUT = 2,
		timeOut = TIMEOUT,

		NOTCONNECTED = 4,
		connectError = NOTCONNECTED,
	}
}
