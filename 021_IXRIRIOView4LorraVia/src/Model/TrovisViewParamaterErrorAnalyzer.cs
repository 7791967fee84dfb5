/*
 * Explains in a translated message why a TrovisView parameter carries its invalid flag. Combo
 * parameters get a generic text. String parameters are checked for allowed characters and encoded
 * byte length, and value parameters for parseability and range. Null means either that no cause
 * was found or that the parameter is not flagged invalid. Other parameter types throw
 * NotSupportedException.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.Text;

namespace IXRIRIO.View4.LorraVia.Model
{
    public static class TrovisViewParamaterErrorAnalyzer
    {
        public static String GetTranslatedErrorMessage(IBaseParameter a_trovisViewParameter)
        {
            if (a_trovisViewParameter.invalidFlag)
            {
                // The first matching case wins, so a combo parameter is handled here even if it
                // also matches a later type.
                switch (a_trovisViewParameter)
                {
                    case CComboParameter comboParameter:
                    {
                        // nothing special to check here because the combo parameter only limits the values to its value range so the picked value must be in the value range
                        return LorraViaResources.LanguageManager.getString("InvalidValue");
                    }

                    case CStringParameter stringParameter:
                    {
                        // Overload resolution on the static type CStringParameter picks the
                        // private overload below, not this method again.
                        return TrovisViewParamaterErrorAnalyzer.GetTranslatedErrorMessage(stringParameter);
                    }

                    case CValueParameter valueParameter:
                    {
                        return TrovisViewParamaterErrorAnalyzer.GetTranslatedErrorMessage(valueParameter);
                    }

                    default:
                    {
                        throw new NotSupportedException(@"The parameter type '" + a_trovisViewParameter.GetType().Name + @"' is not supported!");
                    }
                }
            }

            return null;
        }

        private static String GetTranslatedErrorMessage(CStringParameter a_stringParameter)
        {
            Encoding encoding = null;

            // The encoding is used only for the byte-length check. An unknown string type returns
            // its own message before any check.
            switch (a_stringParameter.stringType)
            {
                case StringType.STRING_TYPE_ASCII:
                {
                    encoding = Encoding.ASCII;

                    break;
                }

                case StringType.STRING_TYPE_UTF8:
                {
                    encoding = Encoding.UTF8;

                    break;
                }

                case StringType.STRING_TYPE_UNICODE:
                {
                    encoding = Encoding.Unicode;

                    break;
                }

                default:
                {
                    return LorraViaResources.LanguageManager.getString("UnknownStringType");
                }
            }

            // Special case for ASCII, because of special control characters that may not work in the TV4 string parameters
            if (a_stringParameter.stringType == StringType.STRING_TYPE_ASCII)
            {
                // Prepare the ASCII conversion check lookup table
                Boolean[] valid = new Boolean[256];

                // Codes below 32 and above 126 are always invalid; each code in the printable
                // range 32 to 126 is decided by the parameter's isCharInRange.
                for (Int32 i = 0; i < 256; i++)
                {
                    if (i < 32 || i > 126)
                    {
                        valid[i] = false;

                        continue;
                    }

                    valid[i] = a_stringParameter.isCharInRange((Char)i);
                }

                for (Int32 i = 0; i < a_stringParameter.Value.Length; i++)
                {
                    Char chr = a_stringParameter.Value[i];

                    // The chr > 255 test comes first so codes beyond the table never index it. For
                    // example, 'é' (233) fails through the table and '€' (8364) fails through the
                    // first test.
                    if (chr > 255 || !valid[chr])
                    {
                        return LorraViaResources.LanguageManager.getString("InvalidCharacters");
                    }
                }
            }

            // Byte length is counted in the parameter's encoding. In UTF-8 "ä" takes two bytes,
            // and in Unicode (UTF-16) each character takes at least two, so ten characters need at
            // least twenty bytes against maxStringByteLength.
            if (encoding.GetByteCount(a_stringParameter.Value) > a_stringParameter.maxStringByteLength)
            {
                return LorraViaResources.LanguageManager.getString("StringTooLong");
            }

            return null;
        }

        private static String GetTranslatedErrorMessage(CValueParameter a_valueParameter)
        {
            // A value that cannot be parsed is reported only when it differs from the default
            // value. A default value that does not parse falls through to the range check.
            if (!CMathHelper.tryParseDouble(a_valueParameter.Value, out Double result))
            {
                // The string contains characters that are not valid in the parameter
                if (a_valueParameter.defaultValue != a_valueParameter.Value)
                {
                    return LorraViaResources.LanguageManager.getString("InvalidCharacters");
                }
            }

            String processedRangeString = a_valueParameter.getProcessedRangeString();

            // Check for range coding here
            if (!String.IsNullOrEmpty(processedRangeString))
            {
                // The range check runs only when the parameter has a processed range string, so a
                // value of 150 with a maximum of 100 is reported only then. The message appends
                // the localized range line with $range$ replaced by that string.
                if (result > a_valueParameter.maxValue || result < a_valueParameter.minValue)
                {
                    String ValueOutOfRange = LorraViaResources.LanguageManager.getString("ValueOutOfRange");
                    String rangeString = LorraViaResources.LanguageManager.getString("SecondLineValueClass").Replace(@"$range$", processedRangeString);

                    return ValueOutOfRange + @"! " + rangeString + @".";
                }
            }

            return null;
        }
    }
}
