/*
 * Lists the help entries of the current main table and keeps, for each help group, only the first
 * file that resolves. URLs pass through unchanged; other names are tried against each configured
 * help directory in order. CHelpEntry records a name, the resolved location and whether that
 * location is a web link.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.TrovisView4Logic
{
	public class CHelpEntry
	{
		public String name { get; private set; }
		public String pathOrUrl { get; private set; }
		public Boolean isHttpLink { get; private set; }

		public CHelpEntry(String a_strName, String a_strPathOrUrl)
		{
			name = a_strName;
			pathOrUrl = a_strPathOrUrl;
			isHttpLink = a_strPathOrUrl.ToLowerInvariant().StartsWith("http://") || a_strPathOrUrl.ToLowerInvariant().StartsWith("https://");
		}
	}

	public class CHelpFileManager
	{
		public CTV4BaseDatabase database{ get; private set; }

		public CHelpFileManager(CTV4BaseDatabase a_database)
		{
			database = a_database;
		}

		public IList<CHelpEntry> getHelpEntries()
		{

			List<CHelpEntry> lhelpEntries = new List<CHelpEntry>();
			HashSet<String> helpGroups = new HashSet<String>();

			// helpGroups and helpNames are indexed in step with helpFiles, so both must be at
			// least as long as helpFiles.
			for (Int32 nCount = 0; nCount < database.currentMainTable.helpFiles.Length; ++nCount)
			{
				if (!helpGroups.Contains(database.currentMainTable.helpGroups[nCount]))
				{
					String strP = getPathOrUrl(database.currentMainTable.helpFiles[nCount]);
					// A group is marked as used only after one of its files resolves, so a later
					// file of the same group can still supply the entry.
					if (!string.IsNullOrEmpty(strP))
					{
						helpGroups.Add(database.currentMainTable.helpGroups[nCount]);
						lhelpEntries.Add(new CHelpEntry(database.currentMainTable.helpNames[nCount], strP));
					}
				}
			}
			return lhelpEntries;
		}

		private String getPathOrUrl(String a_strFilenameOrUrl)
		{
			if (a_strFilenameOrUrl.ToLowerInvariant().StartsWith("http://") || a_strFilenameOrUrl.ToLowerInvariant().StartsWith("https://"))
			{
				return a_strFilenameOrUrl;
			}
			foreach (String strD in CTV4ApplicationControlManager.provider.helpFileDirectories)
			{
				try
				{
					String strP = System.IO.Path.Combine(strD, a_strFilenameOrUrl);
					if (CTV4ApplicationControlManager.provider.isHelpFileAvailable(strP))
					{
						return strP;
					}
				}
				catch
				{
					;
				}
			}
			return "";
		}
	}
}
