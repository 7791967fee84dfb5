using System;

namespace IXRIRIO.CommunicationUtils
{
	/// <summary>
	/// A communication error as the device or server reported it.
	/// </summary>
	public class CGetLastErrorException : Exception
	{
		/// <summary>
		/// The error text for the user; the text is kept in the language it was reported in.
		/// </summary>
		public string ToString(string a_strLanguage)
		{
			return Message;
		}
	}
}
