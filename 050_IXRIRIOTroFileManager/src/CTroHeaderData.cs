/*
 * Keeps the header of a parameter file and turns it into five strings and back. Each field sits at
 * the position of its name in columns.
 */
using System.Globalization;
using IXRIRIO.TroFileManager.BaseData;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// Which device database and data version a parameter file belongs to, and who wrote it in which file version.
	/// </summary>
	public class CTroHeaderData : CTroRowData
	{
		public CTroHeaderData( string a_strDatabase, string a_strVersion, int a_nFileVersion, bool a_bReadOnly, string a_strGenerator )
		{
			database = a_strDatabase;
			version = a_strVersion;
			fileVersion = a_nFileVersion;
			readOnly = a_bReadOnly;
			generator = a_strGenerator;
		}

		public string database { get; set; }
		public string version { get; set; }
		public int fileVersion { get; set; }
		public bool readOnly { get; set; }
		public string generator { get; set; }

		protected override string[] columns
		{
			get { return new[] { "Database", "Version", "FileVersion", "ReadOnly", "Generator" }; }
		}

		protected override string[] toRow()
		{
			// The file version is written with the invariant culture and the flag as "True" or
			// "False", so fromRow parses both back on any culture.
			return new[] { database, version, fileVersion.ToString( CultureInfo.InvariantCulture ), readOnly.ToString(), generator };
		}

		protected override void fromRow( string[] a_row )
		{
			// Fields are taken by position, so the row must hold at least five entries in column
			// order. A shorter row, or an unparsable number or flag, throws.
			database = a_row[0];
			version = a_row[1];
			fileVersion = int.Parse( a_row[2], CultureInfo.InvariantCulture );
			readOnly = bool.Parse( a_row[3] );
			generator = a_row[4];
		}
	}
}
