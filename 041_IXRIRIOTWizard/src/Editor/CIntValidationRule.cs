using System.Windows.Controls;
using System.Globalization;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// Einfache Validierungsklasse für Integerwerte
    /// </summary>
    public class CIntValidationRule:ValidationRule
    {
        /// <summary>
        /// Prüft, ob der Wert eine ganze Zahl ist
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int test;

            // The cast throws if the bound value is not a string; null fails the parse. Invariant
            // culture with NumberStyles.Integer allows a sign and surrounding white space but no
            // group separators, so "-12" passes and "1,000" fails.
            if (!int.TryParse((string)value
                , NumberStyles.Integer
                , CultureInfo.InvariantCulture
                , out test))
            {
                return new ValidationResult(false, "Bitte eine ganze Zahl eingeben.");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
        
    }
}
