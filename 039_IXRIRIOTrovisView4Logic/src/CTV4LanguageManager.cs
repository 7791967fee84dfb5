/*
 * Holds one language resource manager for the assembly; the static constructor builds it from the
 * TV4LanguageSettings.xml name, and languageManager exposes it read-only.
 */
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TrovisView4Logic {
    class CTV4LanguageManager {
        private const string LANGUAGE_DATABASE_NAME = "TV4LanguageSettings.xml";
        private static CBaseLanguageResourceManager m_LanguageManager;
        public static CBaseLanguageResourceManager languageManager {
            get {
                return m_LanguageManager;
            }
        }

        static CTV4LanguageManager() {
            m_LanguageManager = new CBaseLanguageResourceManager(LANGUAGE_DATABASE_NAME);
        }
    }
}
