/*
 * Reads a key/value _MAIN table into typed window settings, one row per setting. Each row's ID is
 * trimmed and lowercased to choose the property, and its Value column is parsed for that
 * property's type. A setting missing from the table keeps its default: Guid.Empty, 0, 0.0, null or
 * the enum's zero value. A repeated ID is overwritten by its last row, and an unrecognised ID
 * aborts construction with an exception.
 */
using System;

using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System.Globalization;


namespace IXRIRIO.InfoWindowAddOn
{
    class CInfoWindowMainTable
    {
        public Guid guid { get; private set; }
        public Guid mergeWithWindow { get; private set; }
        public TDockSituations defaultDock { get; private set; }
        public TDockSituations allowedDocking { get; private set; }
        public int order { get; private set; }
        public double requestedHeight { get; private set; }
        public double requestedWidth { get; private set; }
        public string windowTitle { get; private set; }
        public string commandName { get; private set; }

        public CInfoWindowMainTable(CTurboDataTable a_table)
        {
            for (int row = 0; row < a_table.rowCount; row++)
            {
                string value = a_table.getItem("Value", row);
                // Matching ignores case and surrounding spaces, so " WindowTitle " selects
                // windowtitle; the Value text itself is not trimmed.
                switch (a_table.getItem("ID", row).ToLowerInvariant().Trim())
                {
                    case ("defaultdock"):
                        // Enum.Parse is case-sensitive here and accepts a member name, a number
                        // or, for flag enums, comma-separated names; anything else throws.
                        defaultDock = (TDockSituations)Enum.Parse(typeof(TDockSituations), value);
                        break;
                    case ("alloweddocking"):
                        allowedDocking = (TDockSituations)Enum.Parse(typeof(TDockSituations), value);
                        break;
                    case ("guid"):
                        // The Guid constructor throws FormatException on malformed text.
                        guid = new System.Guid(value);
                        break;
                    case ("mergewithwindow"):
                        mergeWithWindow = new System.Guid(value);
                        break;
                    case ("order"):
                        // int.Parse uses the current culture, unlike the double settings below.
                        order = int.Parse(value);
                        break;
                    case ("requestedheight"):
                        // Commas become dots before an invariant parse, so "1,5" gives 1.5, but a
                        // value with both separators, such as "1.234,5", becomes "1.234.5" and
                        // throws.
                        requestedHeight = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;
                    case ("requestedwidth"):
                        requestedWidth = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
                        break;
                    case ("windowtitle"):
                        windowTitle = value;
                        break;
                    case ("commandname"):
                        commandName = value;
                        break;
                    default:
                        // The message shows the ID as written in the table, before trimming and
                        // lowercasing.
                        throw new Exception("Unknown ID in _MAIN: " + a_table.getItem("ID", row));
                }
            }
        }
    }
}
