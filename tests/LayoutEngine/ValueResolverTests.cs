/*
 * Checks that the base value resolver translates a $ key through a language file written to the
 * temp folder, then evaluates {…} expressions against variable values that a dictionary stub
 * serves by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.CommonWPFControls;
using Xunit;

namespace IXRIRIO.Tests.LayoutEngine
{
	public class ValueResolverTests
	{
		// The layout window's part: variable values by name, as the info window and wizard hand them in.
		private class CLinks : ILinkResolver
		{
			public Dictionary<string, object> values = new Dictionary<string, object>();
			public event EventHandler applyDataEvent { add { } remove { } }
			public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
			{
				// A name missing from values throws KeyNotFoundException, as the Dictionary
				// indexer does.
				return values[a_strVarName];
			}
		}

		private static CBaseValueResolver create(CLinks a_links)
		{
			string strFile = Path.Combine(Path.GetTempPath(), "LayoutEngineTest.xml");
			File.WriteAllText(strFile, "<languages><language id=\"eng\"><text key=\"strTemp\">Temperature {P1 * 2} {{C}</text></language></languages>");
			return new CBaseValueResolver(new CWPFLanguageResourceManager(strFile), a_links);
		}

		[Fact]
		public void layoutTextTranslatesKeyAndResolvesLinks()
		{
			CLinks links = new CLinks();
			links.values["P1"] = 10.5;
			links.values["P2"] = 3.0;
			CBaseValueResolver resolver = create(links);

			// With P1 = 10.5, {P1 * 2} becomes 21 and the doubled brace comes out as a single one;
			// false returns the translated text without evaluating it.
			Assert.Equal("Temperature 21 {C}", resolver.parseText("$strTemp", true));
			Assert.Equal("Temperature {P1 * 2} {{C}", resolver.parseText("$strTemp", false));
			// max(10.5 - 8, 3) = max(2.5, 3) = 3.
			Assert.Equal("max 3", resolver.parseText("max {max(P1 - 8, P2)}", true));
			Assert.True(resolver.isVolatile("a {P2}"));
			Assert.False(resolver.isVolatile("plain {{text"));
			Assert.Throws<Exception>(() => resolver.parseText("open {P1", true));
		}
	}
}
