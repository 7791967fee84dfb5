using System;
using System.Linq;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.InfoWindowAddOn;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.LayoutEngine
{
	[Collection("HostModel")]
	public class LayoutTableTests
	{
		private static CTurboDataTable table(string a_strName, string[] a_columns, params string[][] a_rows)
		{
			CTurboDataTable result = new CTurboDataTable(a_strName);
			foreach (string strColumn in a_columns) result.addColumn(strColumn);
			foreach (string[] row in a_rows) result.addRow(row);
			return result;
		}

		/// <summary>
		/// 018/003: an info window definition's layout tables as entries (types, values, conditions,
		/// properties, panel table link), the same after save and reload; types a table doesn't allow throw.
		/// </summary>
		[Fact]
		public void infoWindowLayoutTablesAreReadAndSaved()
		{
			CTurboDataSet set = new CTurboDataSet();
			set.addTable(table("_MAIN", new[] { "ID", "Value" }, new[] { "Order", "2" }));
			set.addTable(table("_LINKS", new[] { "ID", "Link" }, new[] { "temp", "&T12" }));
			string[] columns = { "ID", "Type", "Value", "Condition", "Width", "link" };
			set.addTable(table("_WINDOW", columns,
				new[] { "1", "StackPanel", "Buttons", "", "200", "" },
				new[] { "2", "Text", "$strTitle {&temp}", "&temp > 20", "", "" },
				new[] { "3", "LinkButton", "", "", "", "&temp" }));
			set.addTable(table("Buttons", columns, new[] { "1", "Text", "hello", "", "", "" }));

			CInfoWindowDataModel model = new CInfoWindowDataModel(set);
			for (int nPass = 0; nPass < 2; nPass++)
			{
				var entries = model.windowTable.layoutEntries;
				Assert.Equal(new CLayoutEntryType[] { CLayoutEntryType.StackPanel, CLayoutEntryType.Text, CInfoWindowLayoutEntryType.LinkButton }, entries.Select(e => e.layoutEntryType));
				Assert.All(entries, e => Assert.IsType<CInfoWindowLayoutEntry>(e));
				Assert.Same(model.getLayoutTableFromName("Buttons"), ((CLayoutTableEntryPanelValue)entries[0].Value).getPanelTable(model));
				Assert.Equal("200", entries[0].getProperty(CPropertyType.Width).Value);
				Assert.Equal("$strTitle {&temp}", ((CLString)entries[1].Value.entryValue).rawValue);
				Assert.Equal("&temp > 20", entries[1].condition);
				Assert.Equal("&temp", entries[2].getProperty(CInfoWindowPropertyType.link).Value);

				// saved and read again
				CTurboDataTable saved = new CTurboDataTable("x");
				model.windowTable.saveToTable(saved);
				set.tables.Remove(set.getTable("_WINDOW"));
				set.addTable(saved);
				model = new CInfoWindowDataModel(set);
			}

			// a link property on a Text, and a link button in a table of the base engine
			Assert.Throws<FormatException>(() => new CInfoWindowWindowTable(table("_WINDOW", columns, new[] { "1", "Text", "a", "", "", "&T1" }), model));
			Assert.Throws<FormatException>(() => new CPanelTable(table("P", columns, new[] { "1", "LinkButton", "", "", "", "" }), model));
		}


		/// <summary>
		/// 003/063: a condition over links to the open module (symbolic, tree and parameter links)
		/// follows the parameter's value; a change tells the layout to apply its data again.
		/// </summary>
		[Fact]
		public void conditionFollowsTheLinkedParameter()
		{
			CKernel.run(() =>
			{
				IBaseDatabase database = CKernel.database;
				IBaseParameter parameter = database.currentParameterTable.parameters[3];
				int nNode = database.currentTreeTable.getParameterTreeNodes(parameter)[0].id;
				CLinkResolver resolver = new CLinkResolver(database, new CInfoWindowLinksTable(table("_LINKS", new[] { "ID", "Link" }, new[] { "level", "&T" + nNode })));
				int nApplied = 0;
				resolver.applyDataEvent += (s, e) => nApplied++;
				int nValue = int.Parse(parameter.Value);

				CConditionEvaluator condition = new CConditionEvaluator("&level == " + nValue + " && &3 == &T" + nNode, resolver);
				condition.updateResult();
				Assert.True(condition.currentValue);
				parameter.Value = (nValue + 1).ToString();
				Assert.True(nApplied > 0);
				condition.updateResult();
				Assert.False(condition.currentValue);
				Assert.True(new CConditionEvaluator("", resolver).currentValue);
				Assert.Null(resolver.getTreeNode("&3"));
			});
		}
	}
}
