using System;
using System.Globalization;
using IXRIRIO.TroFileManager.BaseData;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// The user's description of a parameter file (project, where, who, more) with its creation and change times.
	/// </summary>
	public class CTroProjectData : CTroRowData
	{
		public CTroProjectData()
		{
		}

		public CTroProjectData( string a_strProject, string a_strWhere, string a_strWho, string a_strMore, DateTime a_creationTime, DateTime a_lastModifiedTime )
		{
			project = a_strProject;
			where = a_strWhere;
			who = a_strWho;
			more = a_strMore;
			creationTime = a_creationTime;
			lastModifiedTime = a_lastModifiedTime;
		}

		public string project { get; set; }
		public string where { get; set; }
		public string who { get; set; }
		public string more { get; set; }
		public DateTime creationTime { get; set; }
		public DateTime lastModifiedTime { get; set; }
		/// True when the values form one data set as read from a device, not pieced together.
		public bool consistentDataSet { get; set; }

		protected override string[] columns
		{
			get { return new[] { "Project", "Where", "Who", "More", "CreationTime", "LastModifiedTime", "ConsistentDataSet" }; }
		}

		protected override string[] toRow()
		{
			return new[] { project, where, who, more, creationTime.ToString( "o", CultureInfo.InvariantCulture ), lastModifiedTime.ToString( "o", CultureInfo.InvariantCulture ), consistentDataSet.ToString() };
		}

		protected override void fromRow( string[] a_row )
		{
			project = a_row[0];
			where = a_row[1];
			who = a_row[2];
			more = a_row[3];
			creationTime = DateTime.Parse( a_row[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind );
			lastModifiedTime = DateTime.Parse( a_row[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind );
			consistentDataSet = bool.Parse( a_row[6] );
		}
	}
}
