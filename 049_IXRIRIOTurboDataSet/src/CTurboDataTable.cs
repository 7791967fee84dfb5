using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IXRIRIO.TurboDataSet
{
	/// <summary>
	/// A named table of string cells: a list of column names and rows of as many strings.
	/// </summary>
	public class CTurboDataTable
	{
		private List<string> m_columns = new List<string>();
		private List<string[]> m_rows = new List<string[]>();

		public CTurboDataTable( string a_strName )
		{
			name = a_strName;
		}

		public string name { get; set; }

		public IList<string> columns
		{
			get { return m_columns; }
		}

		public int columnCount
		{
			get { return m_columns.Count; }
		}

		public int rowCount
		{
			get { return m_rows.Count; }
		}

		public int getRowCount()
		{
			return rowCount;
		}

		/// Existing rows get an empty cell in the new column.
		public void addColumn( string a_strColumn )
		{
			m_columns.Add( a_strColumn );
			for( int i = 0; i < m_rows.Count; i++ )
			{
				string[] row = m_rows[i];
				Array.Resize( ref row, m_columns.Count );
				row[row.Length - 1] = "";
				m_rows[i] = row;
			}
		}

		public bool containsColumn( string a_strColumn )
		{
			return m_columns.Contains( a_strColumn );
		}

		/// A missing column throws IOException (callers test containsColumn first or catch it).
		public int indexOfColumn( string a_strColumn )
		{
			int nColumn = m_columns.IndexOf( a_strColumn );
			if( nColumn < 0 )
			{
				throw new IOException( "Column '" + a_strColumn + "' not found in table '" + name + "'" );
			}
			return nColumn;
		}

		public string getColumnName( int a_nColumn )
		{
			return m_columns[a_nColumn];
		}

		public void setColumnName( int a_nColumn, string a_strName )
		{
			m_columns[a_nColumn] = a_strName;
		}

		/// The row gets one cell per column: missing cells are empty, extra values are dropped.
		public void addRow( params string[] a_values )
		{
			string[] row = new string[m_columns.Count];
			for( int i = 0; i < row.Length; i++ )
			{
				row[i] = ( a_values != null && i < a_values.Length && a_values[i] != null ) ? a_values[i] : "";
			}
			m_rows.Add( row );
		}

		public void deleteRow( int a_nRow )
		{
			m_rows.RemoveAt( a_nRow );
		}

		public string[] getRow( int a_nRow )
		{
			return m_rows[a_nRow];
		}

		public string getItem( int a_nColumn, int a_nRow )
		{
			return m_rows[a_nRow][a_nColumn];
		}

		public string getItem( string a_strColumn, int a_nRow )
		{
			return getItem( indexOfColumn( a_strColumn ), a_nRow );
		}

		public void setItem( int a_nColumn, int a_nRow, string a_strValue )
		{
			m_rows[a_nRow][a_nColumn] = a_strValue ?? "";
		}

		public void setItem( string a_strColumn, int a_nRow, string a_strValue )
		{
			setItem( indexOfColumn( a_strColumn ), a_nRow, a_strValue );
		}

		/// Index of the first row whose cell in the column equals the value, or -1.
		public int findRowIndex( int a_nColumn, string a_strValue )
		{
			return m_rows.FindIndex( row => row[a_nColumn] == a_strValue );
		}

		public int findRowIndex( string a_strColumn, string a_strValue )
		{
			return findRowIndex( indexOfColumn( a_strColumn ), a_strValue );
		}

		public IList<int> findRowIndexes( string a_strColumn, string a_strValue )
		{
			int nColumn = indexOfColumn( a_strColumn );
			return Enumerable.Range( 0, m_rows.Count ).Where( i => m_rows[i][nColumn] == a_strValue ).ToList();
		}

		/// Stable ascending sort by the column: numerically when every cell is a number, else by text.
		public void sort( int a_nColumn )
		{
			double dummy;
			bool bNumeric = m_rows.All( row => double.TryParse( row[a_nColumn], NumberStyles.Float, CultureInfo.InvariantCulture, out dummy ) );
			m_rows = bNumeric
				? m_rows.OrderBy( row => double.Parse( row[a_nColumn], NumberStyles.Float, CultureInfo.InvariantCulture ) ).ToList()
				: m_rows.OrderBy( row => row[a_nColumn], StringComparer.Ordinal ).ToList();
		}

		public void sort( string a_strColumn )
		{
			sort( indexOfColumn( a_strColumn ) );
		}
	}
}
