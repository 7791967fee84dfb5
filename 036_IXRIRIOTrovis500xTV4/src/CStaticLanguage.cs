/*
 * Holds one language resource manager for this namespace, created once from the language XML file
 * by the static constructor and shared by all callers through the read-only rm property.
 */
namespace IXRIRIO.Trovis500x_TV4
{
    // ==========================================================
    // CStaticLanguage
    // ==========================================================
    internal class CStaticLanguage
    {
        // ==========================================================
        // Member
        private static IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager m_rm;


        // ==========================================================
        // Properties
        public static IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager rm { get { return m_rm; } }


        // ==========================================================
        // constructor
        static CStaticLanguage()
        {
            // A static constructor runs before rm is first read, so callers never see it unset.
            m_rm = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("Trovis500x_TV4_Languages.xml");
        }
    }
}
