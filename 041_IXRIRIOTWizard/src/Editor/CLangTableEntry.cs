/*
 * Pairs a token with its resource manager so a list can show the token's resolved text.
 */
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TWizard.Editor
{
    public class CLangTableEntry
    {
        public string token { get; set; }
        public CWPFLanguageResourceManager rm { get; set; }
        public string displayText
        {
            get
            {
                return rm.getString(token);
            }
        }
    }
}
