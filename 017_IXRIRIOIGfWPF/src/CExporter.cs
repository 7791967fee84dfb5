/*
 * Writes graph data to a file as XML or as delimited text. Each path first fills a CTurboDataSet
 * with string tables. One-table mode either shares a single x column, taking its values from
 * precomputed rows, or gives each graph its own x and y column pair. Many-tables mode gives each
 * graph its own two-column table. CSV output reuses the one-table builder and then writes that
 * table's cells with the chosen separator. Every number passes through getValue or getTimeValue,
 * which apply the axis formatting and force the chosen decimal separator.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    class CExporter
    {
        /// <summary>
        /// Formats not listed in the switch write nothing and raise no error.
        /// </summary>
        internal void export(
            IList<IValueTableGraph> a_Graphs, 
            string a_strFilename,
            CExportOptions a_exportOptions,
            IList<CDoubleArray> a_rows,
            string a_strName )
        {
            switch( a_exportOptions.fileFormat )
            {
                case TExportFileFormat.XML_ONE_TABLE:
                case TExportFileFormat.XML_MANY_TABLES:
                {
                    exportXML( a_Graphs, a_strFilename, a_exportOptions, a_rows, a_strName );
                    break;
                }
                case TExportFileFormat.CSV_COMMA:
                case TExportFileFormat.CSV_SEMICOLON:
                case TExportFileFormat.CSV_TAB:
                {
                    exportCSV( a_Graphs, a_strFilename, a_exportOptions, a_rows, a_strName );
                    break;
                }
            }
        }

        private void exportCSV(
            IList<IValueTableGraph> a_Graphs,
            string a_strFilename,
            CExportOptions a_exportOptions,
            IList<CDoubleArray> a_rows,
            string a_strName )
        {
            CTurboDataSet ds = new CTurboDataSet();
            // CSV output therefore follows the same XColumns choice as one-table XML, and uses
            // table 0 of the data set it just built.
            exportXMLOneTable( ds, a_Graphs, a_exportOptions, a_rows, a_strName );
            CTurboDataTable table = ds.getTable( 0 );
            // CreateText replaces an existing file; the finally block closes the writer even if a
            // write throws.
            StreamWriter writer = File.CreateText( a_strFilename );
            try
            {
                // The output starts with the export name, then a header line of column names, then
                // one line per table row.
                writer.WriteLine( a_strName );
                // Columns:
                for( int i = 0; i < table.columnCount; i++ )
                {
                    writer.Write( csvIfy( table.getColumnName( i ), a_exportOptions ) );
                    if( i != table.columnCount - 1 )
                        writer.Write( getCSVSeparator( a_exportOptions ) );
                }
                writer.WriteLine();
                // Rows:
                for( int r = 0; r < table.rowCount; r++ )
                {
                    for( int c = 0; c < table.columnCount; c++ )
                    {
                        writer.Write( csvIfy( table.getItem( c, r ), a_exportOptions ) );
                        if( c != table.columnCount - 1 )
                            writer.Write( getCSVSeparator( a_exportOptions ) );
                    }
                    writer.WriteLine();
                }
            }
            finally
            {
                writer.Close();
            }
        }

        private string csvIfy( string a_strValue, CExportOptions a_exportOptions )
        {
            // Cells are not quoted; any separator character inside a cell becomes '_' so that the
            // column count stays fixed. For example, with CSV_COMMA, "a,b" is written as "a_b".
            return a_strValue.Replace( getCSVSeparator( a_exportOptions ), '_' );
        }

        private char getCSVSeparator( CExportOptions a_exportOptions )
        {
            char cSeparator;
            switch( a_exportOptions.fileFormat )
            {
                case TExportFileFormat.CSV_COMMA:
                    cSeparator = ',';
                    break;
                case TExportFileFormat.CSV_SEMICOLON:
                    cSeparator = ';';
                    break;
                case TExportFileFormat.CSV_TAB:
                    cSeparator = '\t';
                    break;
                default:
                    // Only the three CSV formats have a separator; calling this for an XML format
                    // throws.
                    throw new ArgumentException();
            }
            return cSeparator;
        }

        private void exportXML(
            IList<IValueTableGraph> a_Graphs,
            string a_strFilename,
            CExportOptions a_exportOptions,
            IList<CDoubleArray> a_rows,
            string a_strName )
        {
            CTurboDataSet ds = new CTurboDataSet();
            if( a_exportOptions.fileFormat == TExportFileFormat.XML_ONE_TABLE )
            {
                exportXMLOneTable( ds, a_Graphs, a_exportOptions, a_rows, a_strName );
            }
            else
            {
                Debug.Assert( a_exportOptions.fileFormat == TExportFileFormat.XML_MANY_TABLES );
                exportXMLManyTables( ds, a_Graphs, a_exportOptions, a_strName );
            }
            // The file is written only after the whole data set has been built, so a throw while
            // building writes no file.
            ds.saveXml( a_strFilename );
        }

        private void exportXMLManyTables(
            CTurboDataSet a_ds,
            IList<IValueTableGraph> a_Graphs,
            CExportOptions a_exportOptions,
            string a_strName )
        {
            a_ds.name = a_strName;
            // Each table holds exactly one x column and one y column, so only the per-graph x
            // layout is accepted.
            if( a_exportOptions.XColumns != TExportXColumns.EACH_X_COLUMN )
                throw new ArgumentException();
            if( a_Graphs.Count == 0 )
                return;

            // Every graph's x values are formatted with the first graph's x axis.
            CAxeCore xAxeCore = a_Graphs[0].xAxeCore;
            foreach( IValueTableGraph graph in a_Graphs )
            {
                string strID = graph.graphName;
                // Table names must be unique in the data set. Each clash adds a leading
                // underscore, so a second graph named "Temp" becomes "_Temp", and a third becomes
                // "__Temp".
                while( a_ds.getTable( strID ) != null )
                    strID = "_" + strID;

                CTurboDataTable table = new CTurboDataTable( strID );

                // Column headers are the name followed by the unit in brackets when a unit is set,
                // for example "Time[s]".
                string strXColumn = xAxeCore.axeName;
                if( !string.IsNullOrEmpty( xAxeCore.axeUnit ) )
                    strXColumn += "[" + xAxeCore.axeUnit + "]";
                table.addColumn( strXColumn );

                string strYColumn = graph.graphShortName;
                if( !string.IsNullOrEmpty( graph.yAxeCore.axeUnit ) )
                    strYColumn += "[" + graph.yAxeCore.axeUnit + "]";
                table.addColumn( strYColumn );

                for( int iPoint = 0; iPoint < graph.pointCount; iPoint++ )
                {
                    IValueTablePoint tg = graph.getPoint( iPoint );
                    // Hidden points are dropped entirely with NO_EXPORT. Otherwise they keep their
                    // x value, and their y value becomes "---" with DASHES_Y_VALUE or is left null
                    // in any other mode.
                    if( !tg.isVisible && a_exportOptions.invisiblePoints == TExportInvisiblePoints.NO_EXPORT )
                        continue;

                    string[] astrPoint = new string[2];
                    astrPoint[0] = getTimeValue( tg.x, xAxeCore, a_exportOptions, graph.fixedXFormatString );
                    if( tg.isVisible )
                        astrPoint[1] = getValue( tg.y, graph.yAxeCore, a_exportOptions, graph.fixedYFormatString );
                    else if( a_exportOptions.invisiblePoints == TExportInvisiblePoints.DASHES_Y_VALUE )
                        astrPoint[1] = "---";
                    table.addRow( astrPoint );
                }

                a_ds.addTable( table );
            }
        }

        private void exportXMLOneTable(
            CTurboDataSet a_ds,
            IList<IValueTableGraph> a_Graphs,
            CExportOptions a_exportOptions,
            IList<CDoubleArray> a_rows,
            string a_strName )
        {
            CTurboDataTable table = new CTurboDataTable( a_strName );
            // ONE_X_COLUMN takes its values from a_rows. Any other XColumns value goes to the
            // per-graph builder, which throws unless the value is EACH_X_COLUMN.
            if( a_exportOptions.XColumns == TExportXColumns.ONE_X_COLUMN )
                exportXMLOneTableOneXColumn( table, a_Graphs, a_exportOptions, a_rows );
            else
                exportXMLOneTableEachXColumn( table, a_Graphs, a_exportOptions );
            a_ds.addTable( table );
        }

        private void exportXMLOneTableEachXColumn(
            CTurboDataTable a_table,
            IList<IValueTableGraph> a_Graphs,
            CExportOptions a_exportOptions )
        {
            if( a_exportOptions.XColumns != TExportXColumns.EACH_X_COLUMN )
                throw new ArgumentException();
            if( a_Graphs.Count == 0 )
                return;

            CAxeCore xAxeCore = a_Graphs[0].xAxeCore;
            // Each graph adds an x column and a y column in graph order. This order is what lets
            // the second loop address graph g's cells at columns 2g and 2g+1.
            foreach( IValueTableGraph graph in a_Graphs )
            {
                string strXColumn = xAxeCore.axeName + "_" + graph.graphShortName;
                if( !string.IsNullOrEmpty( xAxeCore.axeUnit ) )
                    strXColumn += "[" + xAxeCore.axeUnit + "]";
                // The x header includes the graph's short name, for example "Time_Temp[s]".
                // Clashes with existing columns are resolved with leading underscores, as for
                // table names.
                while( a_table.containsColumn( strXColumn ) )
                    strXColumn = "_" + strXColumn;
                a_table.addColumn( strXColumn );
                string strYColumn = graph.graphShortName;
                if( !string.IsNullOrEmpty( graph.yAxeCore.axeUnit ) )
                    strYColumn += "[" + graph.yAxeCore.axeUnit + "]";
                while( a_table.containsColumn( strYColumn ) )
                    strYColumn = "_" + strYColumn;
                a_table.addColumn( strYColumn );
            }

            // Graphs share rows by position: row r holds the r-th exported point of every graph. A
            // graph with fewer points leaves its cells in the later rows null.
            int iGraph = 0;
            foreach( IValueTableGraph graph in a_Graphs )
            {
                int iRow = 0;
                for( int iPoint = 0; iPoint < graph.pointCount; iPoint++ )
                {
                    IValueTablePoint tg = graph.getPoint( iPoint );
                    if( !tg.isVisible && a_exportOptions.invisiblePoints == TExportInvisiblePoints.NO_EXPORT )
                        continue;
                   
                    // Rows are created on demand, full width, so the graph with the most exported
                    // points sets the row count.
                    if( a_table.rowCount <= iRow )
                        a_table.addRow( new string[a_table.columnCount] );
                    a_table.setItem( iGraph * 2, iRow, getTimeValue( tg.x, xAxeCore, a_exportOptions, graph.fixedXFormatString ) );
                    if( tg.isVisible )
                        a_table.setItem( iGraph * 2 + 1, iRow, getValue( tg.y, graph.yAxeCore, a_exportOptions, graph.fixedYFormatString ) );
                    else if( a_exportOptions.invisiblePoints == TExportInvisiblePoints.DASHES_Y_VALUE )
                        a_table.setItem( iGraph * 2 + 1, iRow, "---" );
                    iRow++;
                }
                iGraph++;
            }
        }

        /// <summary>
        /// Expects each row laid out as [unused, x, y of graph 0, y of graph 1, ...], matching the
        /// columns built here: one x column, then one y column per graph.
        /// </summary>
        internal void exportXMLOneTableOneXColumn(
            CTurboDataTable a_table,
            IList<IValueTableGraph> a_Graphs,
            CExportOptions a_exportOptions,
            IList<CDoubleArray> a_rows )
        {
            if( a_exportOptions.XColumns != TExportXColumns.ONE_X_COLUMN )
                throw new ArgumentException();
            if( a_Graphs.Count == 0 )
                return;

            // Columns:
            CAxeCore xAxeCore = a_Graphs[0].xAxeCore;
            string strXColumn = xAxeCore.axeName;
            if( !string.IsNullOrEmpty( xAxeCore.axeUnit ) )
                strXColumn += "[" + xAxeCore.axeUnit + "]";
            a_table.addColumn( strXColumn );
            // The y columns must be added in the same order as a_Graphs, because row value k+2 is
            // formatted with graph k's y axis and lands in column k+1.
            foreach( IValueTableGraph graph in a_Graphs )
            {
                string strYColumn = graph.graphShortName;
                if( !string.IsNullOrEmpty( graph.yAxeCore.axeUnit ) )
                    strYColumn += "[" + graph.yAxeCore.axeUnit + "]";
                while( a_table.containsColumn( strYColumn ) )
                    strYColumn = "_" + strYColumn;
                a_table.addColumn( strYColumn );
            }
            // Rows:
            foreach( CDoubleArray points in a_rows )
            {
                // Position 0 of a row is not exported. For example, a row of length 4 gives 3
                // cells: the x value from position 1 and the y values from positions 2 and 3.
                string[] astrRows = new string[points.Count - 1];
                astrRows[0] = getTimeValue( points[1],xAxeCore, a_exportOptions, a_Graphs[0].fixedXFormatString );
                for( int iPoint = 1; iPoint < astrRows.Length; iPoint++ )
                {
                    double fValue = points[iPoint + 1];
                    // NaN, which includes a read past the row's end, means the graph has no value
                    // here, so the cell stays null.
                    if( double.IsNaN( fValue ) )
                        continue;
                    // An infinite value marks a hidden point. It becomes "---" with DASHES_Y_VALUE
                    // and stays empty in any other mode.
                    if( double.IsInfinity( fValue ) )
                    {
                        if( a_exportOptions.invisiblePoints == TExportInvisiblePoints.DASHES_Y_VALUE )
                            astrRows[iPoint] = "---";
                        continue;
                    }
                    astrRows[iPoint] = getValue( fValue, a_Graphs[iPoint - 1].yAxeCore, a_exportOptions, a_Graphs[iPoint - 1].fixedYFormatString );
                }

                // A row is kept only if at least one y cell has text; the x cell alone does not
                // count.
                bool bEmpty = true;
                for( int iValue = 1; iValue < astrRows.Length; iValue++ )
                {
                    if( !string.IsNullOrEmpty( astrRows[iValue] ) )
                    {
                        bEmpty = false;
                        break;
                    }
                }
                if( !bEmpty )
                    a_table.addRow( astrRows );
            }
        }

        /// <summary>
        /// Formats the value with the axis's fixed format, then replaces every separator character
        /// to force the chosen decimal mark. For example, "1.5" is written as "1,5" with COMMA, and
        /// "1,5" is written as "1.5" with POINT.
        /// </summary>
        private string getValue( double a_fValue, CAxeCore a_AxeCore, CExportOptions a_exportOptions, string a_strFixedFormat )
        {
            if( a_exportOptions.decimalSeparator == TExportDecimalSeparator.COMMA )
                return a_AxeCore.getFixedFormatNumber( a_fValue, a_strFixedFormat ).Replace( ".", "," );
            Debug.Assert( a_exportOptions.decimalSeparator == TExportDecimalSeparator.POINT );
            return a_AxeCore.getFixedFormatNumber( a_fValue, a_strFixedFormat ).Replace( ",", "." );
        }

        private string getTimeValue( double a_fValue, CAxeCore a_AxeCore, CExportOptions a_exportOptions, string a_strFixedXFormat )
        {
            // On a time x axis with an unformatted time format, the raw number is written with the
            // fixed format string in the invariant culture, bypassing the axis formatting. Only
            // COMMA then needs a replacement, because invariant output already uses '.'.
            if( a_exportOptions.hasTimeXAxe )
            {
                if( a_exportOptions.timeAxeFormat == TExportTimeAxeFormat.FORMATTED )
                    return getValue( a_fValue, a_AxeCore, a_exportOptions, a_strFixedXFormat );
                if( a_exportOptions.decimalSeparator == TExportDecimalSeparator.COMMA )
                    return a_fValue.ToString( a_strFixedXFormat, CultureInfo.InvariantCulture ).Replace( ".", "," );
                Debug.Assert( a_exportOptions.decimalSeparator == TExportDecimalSeparator.POINT );
                return a_fValue.ToString( a_strFixedXFormat, CultureInfo.InvariantCulture );
            }
            return getValue( a_fValue, a_AxeCore, a_exportOptions, a_strFixedXFormat );
        }
    }
}
