using System;

namespace IXRIRIO.Common
{
	/// A "key=value" pair, as command line switches carry them; the value may contain further "=".
	public class CStringKeyValuePair
	{
		public CStringKeyValuePair( string a_strKey, string a_strValue )
		{
			key = a_strKey;
			value = a_strValue;
		}

		public string key { get; }
		public string value { get; }

		public static CStringKeyValuePair parse( string a_strPair )
		{
			int nIndex = a_strPair.IndexOf( '=' );
			if( nIndex < 0 )
			{
				return new CStringKeyValuePair( a_strPair.Trim(), string.Empty );
			}
			return new CStringKeyValuePair( a_strPair.Substring( 0, nIndex ).Trim(), a_strPair.Substring( nIndex + 1 ).Trim() );
		}

		public override string ToString()
		{
			return key + "=" + value;
		}
	}
}
