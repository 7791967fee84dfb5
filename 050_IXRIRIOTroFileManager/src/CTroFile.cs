/*
 * Writing builds a fresh CTurboDataSet each time. The header and project tables come first, then a
 * parameter table with the columns TroItem, Value and State. Every table of dataSet follows them.
 * Reading parses into new objects and assigns all four properties only at the end, so any
 * exception while parsing leaves the file's previous contents in place.
 */
using System.IO;
using IXRIRIO.TroFileManager.IDs;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroFileManager
{
	/// <summary>
	/// A parameter file (.tro): header, project data, parameters and the tables that device modules
	/// and add-ons put into dataSet. It is saved as one TurboDataSet XML in which the header, the
	/// project data and the parameters are the tables named in CTroTableIDs.
	/// </summary>
	public class CTroFile
	{
		/// <summary>
		/// The default header uses empty texts, zero and false; readTrovisView3Stream fills a
		/// header that starts from the same values.
		/// </summary>
		public CTroFile()
			: this( new CTroProjectData(), new CTroHeaderData( "", "", 0, false, "" ), new CTroParameterData() )
		{
		}

		public CTroFile( CTroProjectData a_projectData, CTroHeaderData a_headerData, CTroParameterData a_parameterData )
		{
			projectData = a_projectData;
			headerData = a_headerData;
			parameterData = a_parameterData;
			// dataSet starts empty; writeToStream adds its tables to the written set as the same
			// instances.
			dataSet = new CTurboDataSet();
		}

		public CTroProjectData projectData { get; private set; }
		public CTroHeaderData headerData { get; private set; }
		public CTroParameterData parameterData { get; private set; }
		public CTurboDataSet dataSet { get; private set; }

		public void writeToFile( string a_strPath )
		{
			using( FileStream stream = File.Create( a_strPath ) )
			{
				writeToStream( stream );
			}
		}

		public void readFromFile( string a_strPath )
		{
			using( FileStream stream = File.OpenRead( a_strPath ) )
			{
				readTrovisView3Stream( stream );
			}
		}

		public void writeToStream( Stream a_stream )
		{
			CTurboDataSet file = new CTurboDataSet();
			file.addTable( headerData.toTable( CTroTableIDs.HEADER ) );
			file.addTable( projectData.toTable( CTroTableIDs.PROJECT ) );
			CTurboDataTable parameters = new CTurboDataTable( CTroTableIDs.PARAMETER );
			parameters.addColumn( "TroItem" );
			parameters.addColumn( "Value" );
			parameters.addColumn( "State" );
			for( int i = 0; i < parameterData.count; i++ )
			{
				CTroParameter parameter = parameterData.getAt( i );
				// State is written through ToString and read back with int.Parse, which throws
				// FormatException for a cell that is not an integer.
				parameters.addRow( parameter.troItem, parameter.Value, parameter.state.ToString() );
			}
			file.addTable( parameters );
			// Extra tables go after the three fixed ones. If one shares a fixed name, getTable on
			// reading finds the fixed table first.
			foreach( CTurboDataTable table in dataSet.tables )
			{
				file.addTable( table );
			}
			file.saveXml( a_stream );
		}

		/// Reads what writeToStream wrote; a stream without the header, project or parameter table
		/// throws InvalidDataException and leaves this file unchanged.
		public void readTrovisView3Stream( Stream a_stream )
		{
			CTurboDataSet file = new CTurboDataSet();
			// A fresh set read without appending holds only this stream's tables.
			file.readXml( a_stream );
			CTurboDataTable header = file.getTable( CTroTableIDs.HEADER );
			CTurboDataTable project = file.getTable( CTroTableIDs.PROJECT );
			CTurboDataTable parameters = file.getTable( CTroTableIDs.PARAMETER );
			if( header == null || project == null || parameters == null )
			{
				throw new InvalidDataException( "Not a parameter file" );
			}
			CTroHeaderData headerRead = new CTroHeaderData( "", "", 0, false, "" );
			headerRead.fromTable( header );
			CTroProjectData projectRead = new CTroProjectData();
			projectRead.fromTable( project );
			CTroParameterData parametersRead = new CTroParameterData();
			for( int i = 0; i < parameters.rowCount; i++ )
			{
				// getItem by column name throws IOException when a column is missing; this and a
				// bad State escape before any property is assigned.
				parametersRead.add( new CTroParameter { troItem = parameters.getItem( "TroItem", i ), Value = parameters.getItem( "Value", i ), state = int.Parse( parameters.getItem( "State", i ) ) } );
			}
			CTurboDataSet dataSetRead = new CTurboDataSet();
			foreach( CTurboDataTable table in file.tables )
			{
				// Tables are compared by reference, so every table other than the three found ones
				// goes into dataSet, including a later table with a fixed name.
				if( table != header && table != project && table != parameters )
				{
					dataSetRead.addTable( table );
				}
			}
			headerData = headerRead;
			projectData = projectRead;
			parameterData = parametersRead;
			dataSet = dataSetRead;
		}
	}
}
