using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager.BaseData
{
	/// <summary>
	/// A part of a parameter file that is saved as a table of one row.
	/// </summary>
	public abstract class CTroRowData
	{
		protected abstract string[] columns { get; }
		protected abstract string[] toRow();
		protected abstract void fromRow( string[] a_row );

		public CTurboDataTable toTable( string a_strName )
		{
			CTurboDataTable table = new CTurboDataTable( a_strName );
			foreach( string column in columns )
			{
				table.addColumn( column );
			}
			table.addRow( toRow() );
			return table;
		}

		public void fromTable( CTurboDataTable a_table )
		{
			string[] row = new string[columns.Length];
			for( int i = 0; i < row.Length; i++ )
			{
				row[i] = a_table.getItem( columns[i], 0 );
			}
			fromRow( row );
		}
	}
}
