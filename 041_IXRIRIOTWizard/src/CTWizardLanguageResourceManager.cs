using System.IO;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// The texts of a wizard: "$$key" (the pages' "$$$key" after the value resolver's "$") is one of
    /// the wizard's own texts (TWizardLanguages.xml beside the assembly), any other key is looked up
    /// in the definition's _LANGUAGE table.
    /// </summary>
    public class CTWizardLanguageResourceManager : CWPFLanguageResourceManager
    {
        private static readonly CWPFLanguageResourceManager s_ownTexts =
            new CWPFLanguageResourceManager(Path.Combine(Path.GetDirectoryName(typeof(CTWizardLanguageResourceManager).Assembly.Location), "TWizardLanguages.xml"));

        public CTWizardLanguageResourceManager(CTurboDataTable a_table)
            : base(a_table)
        {
        }

        public override void setLanguage(string a_strLanguage)
        {
            s_ownTexts.setLanguage(a_strLanguage);
            base.setLanguage(a_strLanguage);
        }

        public override string getString(string a_strKey)
        {
            if (a_strKey.StartsWith("$$"))
                return s_ownTexts.getString(a_strKey.Substring(2));
            return base.getString(a_strKey);
        }
    }
}
