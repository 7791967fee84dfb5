/*
 * Copies an IfSIF4Extended form to and from a Stream through a new CTroFile each time: reading
 * parses the stream, then loads the form from that file; writing fills the file from the form,
 * then saves it.
 */
using System.IO;

using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF
{
	public static class CInteractiveFormsHelper
	{
		private const string DATA_SOURCE_TAG = "DataSource";
		private const string LAST_READ_DATE_TIME_TAG = "LastReadDateTime";
		private const string LAST_WRITTEN_DATE_TIME_TAG = "LastWrittenDateTime";

		public static void readInteractiveFormFromStream( IfSIF4Extended a_sif , Stream a_stream )
		{
			CTroFile troFile = new CTroFile();

			// The stream is parsed first so that readFromFile sees a filled troFile.
			troFile.readTrovisView3Stream( a_stream );

			a_sif.readFromFile( troFile );
		}

		public static void writeInteractiveFormToStream( IfSIF4Extended a_sif , Stream a_stream )
		{
			CTroFile troFile = new CTroFile();

			a_sif.writeToFile( troFile );

			// This runs after writeToFile so that the stream gets the form's data, not an empty
			// file.
			troFile.writeToStream( a_stream );
		}
	}
}
