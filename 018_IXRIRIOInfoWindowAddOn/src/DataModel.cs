/*
 * Plain data holders for links: an entry pairs a symbolic name with a CTroDBLink, which stores the
 * raw link text and derives its kind and numeric ID.
 */
using System;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CLinksTableEntry
    {
        public string symbolicName { get; set; }
        public CTroDBLink link { get; set; }
    }

    public class CTroDBLink
    {
        public string rawLink { get; set; }

        /// <summary>
        /// Accepts "&amp;", an optional "T", then an integer: "&amp;T42" reduces to "42" and
        /// passes, while "&amp;X1" fails the number check.
        /// </summary>
        private void checkIsValid(string a_strValue)
        {
            if (!a_strValue.StartsWith("&"))
                throw new Exception("Link must start with a &");

            // cut first letter "&"
            a_strValue = a_strValue.Substring(1);

            // cut T if it is a tree link
            if (a_strValue.StartsWith("T"))
                a_strValue = a_strValue.Substring(1);

            int nLink = 0;
            if (!int.TryParse(a_strValue, out nLink))
            {
                throw new Exception("Link is not a valid ID-Number.");
            }
        }

        public bool isTreeLink
        {
            get
            {
                // The check is case-sensitive, so "&t5" is not a tree link; a null rawLink throws
                // NullReferenceException.
                return (rawLink.StartsWith("&T"));
            }
        }

        /// <summary>
        /// Skips the two-character "&amp;T" or the one-character "&amp;": "&amp;T42" and "&amp;42"
        /// both give 42, and non-numeric text makes int.Parse throw.
        /// </summary>
        public int linkID {
            get {
                if (isTreeLink)
                    return int.Parse(rawLink.Substring(2));
                else
                    return int.Parse(rawLink.Substring(1));
            }
        }



    }
}
