namespace IXRIRIO.PureBaseTools
{
	public class CFileFinder
	{
		/// Find a file relative to the current directory: directly, inside the given subdirectory,
		/// or the same in up to four directories above.
		/// the "five" is quite static, just wait 'til someone puts IXRIRIO into /c/foo/four/five/1/2/3/4/5/A/B/C/D/E/x.exe 
		public static string findFile( string a_strFilename, string a_strDirectory )
		{
		  string path = "";
		  for( int i = 0; i < 5; ++i )
		  {
		    if ( System.IO.File.Exists(path + a_strFilename) )
		        { return path + a_strFilename; }
		    if ( System.IO.File.Exists(path + a_strDirectory + '\\' + a_strFilename) )
		        { return path + a_strDirectory + '\\' + a_strFilename; }
		    // Each pass climbs one level, so five passes check the current directory plus four
		    // parents, e.g. "..\..\..\..\name" last.
		    path = path + "..\\";
		  }
		  // Not found returns the bare name, which still resolves against the current directory.
		  return a_strFilename;
		}
	}
}
