/*
 * Builds a wizard definition from pipe-separated rows and loads it into the wizard data model,
 * then checks page kinds, main-table values, choices and page links twice: once as read, and once
 * after saving to a new data set and loading that. A NextPage condition over a choice is evaluated
 * through a wizard link resolver, and an unknown page class must make the load fail.
 */
using System;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard;
using IXRIRIO.TWizard.DataModel;
using Xunit;

namespace IXRIRIO.Tests.LayoutEngine
{
	public class WizardDefinitionTests
	{
		/// <summary>
		/// The column list and each row are split on '|', so "ToolBarIcon|" yields an empty second
		/// cell.
		/// </summary>
		private static CTurboDataTable table(string a_strName, string a_strColumns, params string[] a_rows)
		{
			CTurboDataTable result = new CTurboDataTable(a_strName);
			foreach (string strColumn in a_strColumns.Split('|')) result.addColumn(strColumn);
			foreach (string strRow in a_rows) result.addRow(strRow.Split('|'));
			return result;
		}

		private static CTurboDataSet definition()
		{
			CTurboDataSet set = new CTurboDataSet();
			set.addTable(table("_MAIN", "Type|Value", "ToolBarIcon|", "ToolBarName|", "Icon|", "Order|10", "Width|400", "Height|300",
				"ToolBarTitle|$t", "ToolTip|tip", "Title|Setup", "StartPage|PAGE_1"));
			set.addTable(table("_LANGUAGE", "ID|eng", "t|Wizard"));
			set.addTable(table("PAGE_1", "ID|Type|Value|Condition", "0|Class|CUserPage|", "1|PageID|1|", "2|Choice|CHOICE_Mode|",
				"3|NextPage|PAGE_2|CHOICE_Mode == 2", "4|NextPage|PAGE_3|", "5|AutoNext|Yes|"));
			set.addTable(table("PAGE_2", "ID|Type|Value|Condition", "0|Class|COnlinePage|", "1|Online|true|", "2|PrevPage|true|"));
			set.addTable(table("PAGE_3", "ID|Type|Value|Condition", "0|Class|CDirPage|", "1|DirTreeID|&dir|"));
			// Default True on element 2 makes 2 the choice's current value after loading.
			set.addTable(table("CHOICE_Mode", "ID|ElementType|ElementValue|Default", "1|Text|manual|False", "2|Text|auto|True"));
			return set;
		}

		/// <summary>
		/// 041: a wizard definition as pages of their kinds, choices
		/// and links between them, the same after save and reload; a NextPage condition over a choice
		/// follows the choice.
		/// </summary>
		[Fact]
		public void wizardDefinitionIsReadSavedAndNavigatesOnChoices()
		{
			CTWizardDataModel model = new CTWizardDataModel();
			model.loadFromDataset(definition(), "Trovis5000");
			for (int nPass = 0; nPass < 2; nPass++)
			{
				// Each pass has a fresh model, so the language is set again before $t is resolved
				// to "Wizard".
				model.rm.setLanguage("eng");
				Assert.Equal("Wizard", model.mainTable.toolBarTitle.value);
				Assert.Equal("10", model.mainTable.order);
				Assert.Same(model.getPageFromName("PAGE_1"), model.mainTable.startPage.link);
				Assert.IsType<CUserPageTable>(model.getPageFromName("PAGE_1"));
				Assert.IsType<COnlinePageTable>(model.getPageFromName("PAGE_2"));
				Assert.IsType<CDirPageTable>(model.getPageFromName("PAGE_3"));

				CPageTable page = model.getPageFromName("PAGE_1");
				// PAGE_1 has six rows but five entries, because the Class row only sets the page's
				// table type; index 2 is therefore the NextPage to PAGE_2 that is guarded by the
				// choice.
				Assert.Equal(5, page.layoutEntries.Count);
				Assert.Same(model.getChoiceFromName("CHOICE_Mode"), page.getLayoutEntryByType(CTWizardLayoutEntryType.Choice).Value.entryValue);
				Assert.Same(model.getPageFromName("PAGE_2"), ((CPageTableLink)page.layoutEntries[2].Value.entryValue).link);
				Assert.Equal(NextMode.Yes, page.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext).Value.entryValue);
				Assert.Equal(true, model.getPageFromName("PAGE_2").getLayoutEntryByType(CTWizardLayoutEntryType.Online).Value.entryValue);
				Assert.Null(model.getPageFromName("PAGE_2").getLayoutEntryByType(CTWizardLayoutEntryType.AutoOnlineModeChange));

				CChoiceTable choice = model.getChoiceFromName("CHOICE_Mode");
				Assert.Equal(2, choice.currentValue);
				// The choice is registered by hand so that the condition can look up CHOICE_Mode
				// by name.
				CTWizardLinkResolver resolver = new CTWizardLinkResolver(null, model.linksTable);
				resolver.choiseTableDict["CHOICE_Mode"] = choice;
				CConditionEvaluator toPage2 = new CConditionEvaluator(page.layoutEntries[2].condition, resolver);
				toPage2.updateResult();
				Assert.True(toPage2.currentValue);
				choice.currentValue = 1;
				toPage2.updateResult();
				Assert.False(toPage2.currentValue);
				// Put back to 2 before saving, the value the first pass started from.
				choice.currentValue = 2;

				CTurboDataSet saved = new CTurboDataSet();
				model.saveToDataset(saved);
				model = new CTWizardDataModel();
				model.loadFromDataset(saved, "Trovis5000");
			}

			CTurboDataSet wrong = definition();
			// Row 0 of PAGE_3 is its Class row, and an unknown class there must make loading
			// throw.
			wrong.getTable("PAGE_3").setItem("Value", 0, "CNoPage");
			Assert.Throws<FormatException>(() => new CTWizardDataModel().loadFromDataset(wrong, "Trovis5000"));
		}
	}
}
