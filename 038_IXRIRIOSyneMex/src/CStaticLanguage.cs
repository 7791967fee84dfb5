namespace IXRIRIO.SyneMex
{
    /// <summary>The texts of the SyneMex routines and dialogs, shared by all of them.</summary>
    internal class CStaticLanguage
    {
        private static IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager m_rm;

        public static IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager rm { get { return m_rm; } }

        static CStaticLanguage()
        {
            m_rm = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SyneMexLanguages.xml");
        }
    }
}
