/*
 * Collects protocol text for one export record in the inherited string builder and writes it to
 * disk as "<mounting file name>.log". CreateMountingFileNameWithoutExtension must have run on the
 * record first, or writing throws InvalidOperationException.
 */
namespace IXRIRIO.View4.LorraVia.Services
{
	using System;
	using IXRIRIO.Common;
	using IXRIRIO.Common.Services;
	using IXRIRIO.View4.LorraVia.Model;

	public class ProtocolService : CLogInStringBuilderService, IProtocolService
	{
		#region Constants

		public const string TIMESTAMP_FORMAT = "yyyy-MM-dd, HH:mm:ss";
		#endregion


		#region Constructor and Destructor

		public ProtocolService(RenvirexExportDataRecord a_dataRecord)
		{
			m_dataRecord = a_dataRecord ?? throw new ArgumentNullException("The data record may not be null!");
		}
		#endregion

		public void WriteProtocolToFile(string a_path)
		{
			if (string.IsNullOrWhiteSpace(m_dataRecord.MountingFileNameWithoutExtension))
			{
				throw new InvalidOperationException("The protocol can only be written when the TV-SK file name of the 'RenvirexExportDataRecord' was set before!");
			}

			if (!System.IO.Directory.Exists(a_path))
			{
				// CreateDirectory also creates any missing parent folders.
				System.IO.Directory.CreateDirectory(a_path);
			}
			// WriteAllText replaces an existing log of the same name.
			System.IO.File.WriteAllText(System.IO.Path.Combine(a_path, m_dataRecord.MountingFileNameWithoutExtension + ".log"), base.stringBuilder.ToString());
		}
		#region Private Members

		private RenvirexExportDataRecord m_dataRecord;
		#endregion
	}


}
