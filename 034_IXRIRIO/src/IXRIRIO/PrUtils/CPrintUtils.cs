/*
 * Compares two page setups, or two printer setups, field by field and reports whether they match.
 */
using System;
using System.Drawing.Printing;

using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.PrUtils
{
    public static class CPrintUtils
    {
        /// <summary>
        /// Returns false at the first difference in paper size, bounds, hard margins, orientation
        /// or margins; the order of the checks does not change the result.
        /// </summary>
        public static bool EqualPageSettings(PageSettings a_dest, PageSettings a_source)
        {
            if (a_dest.PaperSize.Equals(a_source.PaperSize) == false)
            {
                return false;
            }
            if (a_dest.Bounds.Equals(a_source.Bounds) == false)
            {
                return false;
            }
            if (a_dest.HardMarginX != a_source.HardMarginX)
            {
                return false;
            }
            if (a_dest.HardMarginY != a_source.HardMarginY)
            {
                return false;
            }
            if (a_dest.Landscape != a_source.Landscape)
            {
                return false;
            }
            if (a_dest.Margins.Equals(a_source.Margins) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Printers count as equal by name alone; no other printer setting is compared.
        /// </summary>
        public static bool EqualPrinterSettings(PrinterSettings a_dest, PrinterSettings a_source)
        {

            if (a_dest.PrinterName != a_source.PrinterName)
            {
                return false;
            }

            return true;

        }
    }
}
