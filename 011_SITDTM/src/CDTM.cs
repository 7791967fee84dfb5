/*
 * After the base install or uninstall steps run, the class writes a marker under
 * HKLM\SOFTWARE\FDT\DTMCatalogUpdates. The marker is a comment naming the action and m_strName,
 * plus a new GUID, so every change stores a different flag value. The key path is walked one
 * segment at a time, opening each level writable or creating it.
 */
using System;
using System.Windows.Forms;
using IXRIRIO.SIT;

namespace SIT_DTM
{
	public class CDTM : CModuleEx
	{
		public override void addInstallStepsAfterInstall()
		{
			base.addInstallStepsAfterInstall ();
			Microsoft.Win32.RegistryKey key = null;
			try
			{
				// The path splits into three segments: SOFTWARE, FDT and DTMCatalogUpdates.
				key = openOrCreateKeyPath(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\FDT\DTMCatalogUpdates");
				key.SetValue("ModificationComment", "Install:" + m_strName);
				// The "B" format wraps the GUID in braces.
				key.SetValue("ModificationFlag", Guid.NewGuid().ToString("B"));
			}
			finally
			{
				if (key != null)
				{
					key.Close();
					key = null;
				}
			}
		}
		
		public override void addUninstallStepsAfterUninstall()
		{
			base.addUninstallStepsAfterUninstall ();
			Microsoft.Win32.RegistryKey key = null;
			try
			{
				key = openOrCreateKeyPath(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\FDT\DTMCatalogUpdates");
				key.SetValue("ModificationComment", "Uninstall:" + m_strName);
				key.SetValue("ModificationFlag", Guid.NewGuid().ToString("B"));
			}
			finally
			{
				if (key != null)
				{
					key.Close();
					key = null;
				}
			}
		}
		/// <summary>
		/// Opens r creates key path.
		/// </summary>
		/// <returns>The or create key path.</returns>
		/// <param name="a_key">Key.</param>
		/// <param name="a_strSubkeyPath">String subkey path.</param>
		private Microsoft.Win32.RegistryKey openOrCreateKeyPath(Microsoft.Win32.RegistryKey a_key, string a_strSubkeyPath)
		{
			string[] subkeys = a_strSubkeyPath.Split('\\');
			foreach (string strItem in subkeys)
			{
				string strName = a_key.Name;
				a_key = openOrCreateKey(a_key, strItem);
			}
			return a_key;
		}
		/// <summary>
		/// Opens or creates key.
		/// </summary>
		/// <returns>The or create key.</returns>
		/// <param name="a_key">Key.</param>
		/// <param name="a_strSubkey">String subkey.</param>
		private Microsoft.Win32.RegistryKey openOrCreateKey(Microsoft.Win32.RegistryKey a_key, string a_strSubkey)
		{
			// Each call handles only one registry level, so a name containing a backslash is
			// rejected.
			if (a_strSubkey.IndexOf(@"\") >= 0)
			{
				throw new System.ArgumentException("Keypathes not allowed.");
			}
			Microsoft.Win32.RegistryKey retKey = a_key.OpenSubKey(a_strSubkey, true);
			if (retKey == null)
			{
				retKey = a_key.CreateSubKey(a_strSubkey);
			}
			// The parent handle is closed once the child is obtained, so the caller owns only the
			// returned key.
			a_key.Close();
			return retKey;
		}
	}
}
