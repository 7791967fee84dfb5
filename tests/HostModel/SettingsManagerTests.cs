/*
 * Checks, against the current user's registry and the installed module files, that a module's
 * settings come from its family configuration until values are stored for that module, and that
 * terms are evaluated with variables. The collection attribute puts these tests with the other
 * host-model tests, so they do not run in parallel with them on the shared registry and kernel.
 */
using System.Collections;
using System.IO;
using IXRIRIO.Evaluator;
using IXRIRIO.TrovisView4SettingsManager;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.HostModel
{
	[Collection("HostModel")]
	public class SettingsManagerTests
	{
		private const string KEY = "Trovis5000\\Trovis5007";

		[Fact]
		public void settingsAreReadFromFamilyConfigAndOverriddenThroughTheRegistry()
		{
			// The false argument stops the delete from throwing when the subtree is absent.
			// Without this step, values stored by an earlier run would hide the defaults checked
			// below.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\Trovis5000", false);

			Assert.Contains(KEY, CSettingsManager.installedModulesKeys);
			Assert.Equal("Trovis5007", CSettingsManager.getModuleDatabaseName(KEY));
			Assert.True(File.Exists(Path.Combine(CSettingsManager.getModuleDirectory(KEY, true), "Trovis5007_version.xml")));
			Assert.Equal("10200034", CSettingsManager.getModuleVersion(KEY));

			// the family config's defaults until the user stores his own per module and version
			Assert.False(CSettingsManager.isFilenameFormatEnabled(KEY));
			Assert.Equal("%T_%y%m%d", CSettingsManager.getFilenameFormatString(KEY, "2"));
			CSettingsManager.setFilenameFormatEnabled(KEY, true);
			// The format string is stored per version, so setting version "2" leaves version "1"
			// on the family default, as the assertions after it show.
			CSettingsManager.setFilenameFormatString(KEY, "2", "%T %nP");
			Assert.True(CSettingsManager.isFilenameFormatEnabled(KEY));
			Assert.Equal("%T %nP", CSettingsManager.getFilenameFormatString(KEY, "2"));
			Assert.Equal("%T_%y%m%d", CSettingsManager.getFilenameFormatString(KEY, "1"));

			CSettingsManager.lastUsedModule = KEY;
			Assert.Equal(KEY, CSettingsManager.lastUsedModule);

			// a module unknown to the family config and the registry has no directory
			Assert.Null(CSettingsManager.getModuleDirectory("Other\\Nothing", true));

			// a module the family config doesn't know: no file name format until the user sets one, and his password
			Assert.False(CSettingsManager.isFilenameFormatEnabled("Other\\Stored"));
			// A module the family configuration lacks gives an empty string, not null.
			Assert.Equal("", CSettingsManager.getFilenameFormatString("Other\\Stored", "1"));
			CSettingsManager.setUserLevelPassword("Other\\Stored", 2, "2222");
			Assert.Equal("2222", CSettingsManager.getUserLevelPassword("Other\\Stored", 2));
		}

		[Fact]
		public void termsEvaluateWithVariablesPrecedenceAndFunctions()
		{
			Hashtable vars = new Hashtable { { "P1", 4.0 }, { "P2", "0" } };
			// P9 gets a value because a variable missing from the table throws
			// KeyNotFoundException, as the last assertion shows.
			Assert.Equal(true, CEvaluator.evaluateTerm("P1 > 3 && !(P2 == 1) || P9", new Hashtable { { "P1", 4.0 }, { "P2", "0" }, { "P9", false } }).oValue);
			// Worked through: max(1, 4 - 1) = 3, negated and doubled gives -6, plus 3 gives -3.0.
			Assert.Equal(-3.0, CEvaluator.evaluateTerm("-max(1, P1 - 1) * 2 + 3", vars).oValue);
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => CEvaluator.evaluateTerm("P7 + 1", vars));
		}
	}
}
