using System.IO;

namespace IXRIRIO.TurboDataSet
{
	/// <summary>
	/// A file kept as one TurboDataSet: a derived class reads its tables in Load and puts them into
	/// the data set in Save.
	/// </summary>
	public abstract class CTurboDataSetFileBase<T> where T : CTurboDataSetFileBase<T>, new()
	{
		/// The file name with its extension, null for a file never loaded or saved.
		public string FileName { get; private set; }

		public string AbsoluteFileName { get; private set; }

		protected abstract void Load( CTurboDataSet a_turboDataSet );

		protected abstract void Save( CTurboDataSet a_turboDataSet );

		public static T loadFromXml( string a_strPath )
		{
			CTurboDataSet dataSet = new CTurboDataSet();
			dataSet.readXml( a_strPath );
			T file = new T();
			file.setPath( a_strPath );
			file.Load( dataSet );
			return file;
		}

		/// Writes the file; a_tag is handed on to nothing and may be null.
		public void Save( string a_strPath, object a_tag )
		{
			CTurboDataSet dataSet = new CTurboDataSet { name = typeof( T ).Name };
			Save( dataSet );
			dataSet.saveXml( a_strPath );
			setPath( a_strPath );
		}

		private void setPath( string a_strPath )
		{
			AbsoluteFileName = Path.GetFullPath( a_strPath );
			FileName = Path.GetFileName( a_strPath );
		}
	}
}
