/*
 * Keeps an ordered list of tables and converts it to and from XML with LINQ to XML. readXml builds
 * each table by adding all its columns before any row. saveXml writes tables, columns and rows in
 * list order. A save followed by a read therefore gives back the same order, except that null
 * names and cells come back as empty strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace IXRIRIO.TurboDataSet
{
	/// <summary>
	/// A set of named tables, saved as XML:
	/// &lt;TurboDataSet name=".."&gt;&lt;Table name=".."&gt;&lt;Column&gt;..&lt;/Column&gt;..&lt;Row&gt;&lt;Cell&gt;..&lt;/Cell&gt;..&lt;/Row&gt;..&lt;/Table&gt;..&lt;/TurboDataSet&gt;
	/// </summary>
	public class CTurboDataSet
	{
		private List<CTurboDataTable> m_tables = new List<CTurboDataTable>();

		public string name { get; set; }

		public IList<CTurboDataTable> tables
		{
			get { return m_tables; }
		}

		public int tableCount
		{
			get { return m_tables.Count; }
		}

		public int getTableCount()
		{
			return tableCount;
		}

		/// null when the set has no table of that name.
		public CTurboDataTable getTable( string a_strName )
		{
			// Names are compared with ==, so case matters; with duplicate names the first table
			// wins.
			return m_tables.FirstOrDefault( table => table.name == a_strName );
		}

		public CTurboDataTable getTable( int a_nIndex )
		{
			// An index outside 0 to tableCount-1 throws ArgumentOutOfRangeException.
			return m_tables[a_nIndex];
		}

		public void addTable( CTurboDataTable a_table )
		{
			m_tables.Add( a_table );
		}

		public static bool isFileAvailable( string a_strPath )
		{
			return File.Exists( a_strPath );
		}

		/// a_bAppend false replaces the tables held so far, true adds the file's tables to them.
		public void readXml( string a_strPath, bool a_bAppend = false )
		{
			using( FileStream stream = File.OpenRead( a_strPath ) )
			{
				readXml( stream, a_bAppend );
			}
		}

		public void readXml( Stream a_stream, bool a_bAppend = false )
		{
			// The document is parsed before anything is cleared, so a malformed file throws here
			// and leaves the tables as they were.
			XElement root = XDocument.Load( a_stream, LoadOptions.PreserveWhitespace ).Root;
			if( !a_bAppend )
			{
				m_tables.Clear();
			}
			// The set's name is replaced even when appending; without the attribute it becomes
			// null.
			name = (string)root.Attribute( "name" );
			foreach( XElement xmlTable in root.Elements( "Table" ) )
			{
				CTurboDataTable table = new CTurboDataTable( (string)xmlTable.Attribute( "name" ) );
				// Columns come first so that addRow sizes each row to the column count, dropping
				// surplus cells and filling missing ones with empty text.
				foreach( XElement column in xmlTable.Elements( "Column" ) )
				{
					table.addColumn( column.Value );
				}
				foreach( XElement row in xmlTable.Elements( "Row" ) )
				{
					table.addRow( row.Elements( "Cell" ).Select( cell => cell.Value ).ToArray() );
				}
				m_tables.Add( table );
			}
		}

		public void saveXml( string a_strPath )
		{
			using( FileStream stream = File.Create( a_strPath ) )
			{
				saveXml( stream );
			}
		}

		public void saveXml( Stream a_stream )
		{
			XElement root = new XElement( "TurboDataSet" );
			if( name != null )
			{
				root.SetAttributeValue( "name", name );
			}
			foreach( CTurboDataTable table in m_tables )
			{
				// A null table name or cell is written as empty text, so it reads back as an empty
				// string.
				root.Add( new XElement( "Table", new XAttribute( "name", table.name ?? "" ),
					table.columns.Select( column => new XElement( "Column", column ) ),
					Enumerable.Range( 0, table.rowCount ).Select( i => new XElement( "Row", table.getRow( i ).Select( cell => new XElement( "Cell", cell ?? "" ) ) ) ) ) );
			}
			// Entitize writes line breaks in cell text as character references, so indentation
			// cannot change them. CloseOutput false leaves closing the stream to the caller.
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize, CloseOutput = false };
			using( XmlWriter writer = XmlWriter.Create( a_stream, settings ) )
			{
				root.Save( writer );
			}
		}
	}
}
