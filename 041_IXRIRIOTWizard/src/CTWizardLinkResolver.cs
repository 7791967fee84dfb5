/*
 * Resolves variable names to values: names without a leading "&" are looked up as choice tables by
 * name and yield the table's current value, while "&" names go to the base resolver.
 */
using System;
using System.Collections.Generic;


using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    public class CTWizardLinkResolver : CLinkResolver
    {
        /// <summary>
        /// Starts empty; tables must be added before any name without "&amp;" is resolved, or the
        /// lookup throws.
        /// </summary>
        internal Dictionary<string, CChoiceTable> choiseTableDict { get; private set; }

        public CTWizardLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable)	:	base(a_database, a_linksTable)
        {
            choiseTableDict = new Dictionary<string, CChoiceTable>();
        }

        private CChoiceTable getChoiceTable(string a_strTableName)
        {
            // An unknown table name throws instead of returning null.
            if (!choiseTableDict.ContainsKey(a_strTableName))
                throw new System.IO.FileFormatException("Unable to find the Choice-Table:"+a_strTableName);
            return (CChoiceTable) choiseTableDict[a_strTableName];
        }

        public override object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if (!a_strVarName.StartsWith("&"))
                return (getChoiceTable(a_strVarName).currentValue);

            return base.getCurrentValueAsObject(a_strVarName, a_lastPropertyValue);
        }
    }
}
