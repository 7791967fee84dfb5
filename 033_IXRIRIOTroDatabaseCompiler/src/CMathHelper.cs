/*
 * Parses text into hex longs, ints and doubles in TryParse style: on empty or invalid input each
 * method returns false and leaves zero in the out value instead of throwing.
 */
using System;
using System.Globalization;

namespace IXRIRIO.TroDatabaseCompiler
{
    class CMathHelper
    {
        public static bool tryParseHex( string a_strValue, out long a_nHex )
        {
            if(a_strValue == null || a_strValue == "")
            {
                a_nHex = 0;
                return false;
            }

            a_strValue = a_strValue.Trim();

            foreach( char chTmp in a_strValue )
            {
                // Only uppercase A–F are accepted, so "1F" gives 31 but "1f", a sign or a "0x"
                // prefix fail here before Convert is reached.
                if( !Char.IsDigit( chTmp ) &&
                    chTmp != 'A' &&
                    chTmp != 'B' &&
                    chTmp != 'C' &&
                    chTmp != 'D' &&
                    chTmp != 'E' &&
                    chTmp != 'F' )
                {
                    a_nHex = 0;
                    return false;
                }
            }

            try
            {
                // Sixteen digits wrap into the sign bit, so "FFFFFFFFFFFFFFFF" gives -1; seventeen
                // or more overflow and are caught below.
                a_nHex = Convert.ToInt64( a_strValue, 16 );
                return true;
            }
            catch( Exception )
            {
                a_nHex = 0;
                return false;
            }
        }

        public static bool tryParseInt( string a_strValue, out int a_nInt )
        {
            return int.TryParse( a_strValue, out a_nInt );
        }

        public static bool tryParseDouble( string a_strValue, out double a_fDouble )
        {
            if(a_strValue == null || a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }

            a_strValue = a_strValue.Trim();

            // Whitespace-only input becomes empty after trimming.
            if(a_strValue.Length == 0)
            {
                a_fDouble = 0;
                return false;
            }

            // Commas become dots so "1,5" reads as 1.5 under invariant culture.
            return double.TryParse( a_strValue.Replace( ',', '.' ), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out a_fDouble );
        }
    }
}
