/*
 * Keeps each deserialized mapping file in a static dictionary keyed by the path string. The lock
 * covers the lookup, the read and the insert, so callers asking for the same path at once read it
 * only once.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>Reads each mapping file once; later exports of the same device type take the loaded one.</summary>
	public static class RenvirexExportMappingFileCache
	{
		private static readonly Dictionary<string, RenvirexExportMappingFile> s_mappingFiles = new Dictionary<string, RenvirexExportMappingFile>();

		public static RenvirexExportMappingFile GetMappingFile(string a_path)
		{
			lock (s_mappingFiles)
			{
				if (!s_mappingFiles.TryGetValue(a_path, out RenvirexExportMappingFile mappingFile))
				{
					// If opening or deserializing throws, nothing is added, so the next call for
					// that path reads it again.
					using (FileStream stream = File.OpenRead(a_path))
					{
						mappingFile = (RenvirexExportMappingFile)new XmlSerializer(typeof(RenvirexExportMappingFile)).Deserialize(stream);
					}
					s_mappingFiles.Add(a_path, mappingFile);
				}
				// Every caller gets the same instance, so a change made to it is seen by later
				// exports.
				return mappingFile;
			}
		}
	}
}
