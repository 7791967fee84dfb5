/*
 * Picks a localized tooltip text that tells where a tree node's parameter value came from.
 * Directory and root nodes get an empty string. For a parameter node, its data-source value
 * selects a language-manager string key, and any value without a matching case gets an empty
 * string.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Tool Tip String Provider class for the ParameterDataSource attribute.
    /// </summary>
    [SuppressMessage("NamingRules", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "CParameterDataSourceToolTipTextProvider")]
    public class CParameterDataSourceToolTipTextProvider
    {

        /// <summary>
        /// This method decides the actual instance of the ParameterDataSource for a given TreeView node and generates string information.
        /// </summary>
        /// <param name="a_treeNode">a_treeNode TreeView node.</param>
        /// <returns>ParameterDataSource string.</returns>
        public static string getParameterDataSourceToolTipText(IBaseTreeNode a_treeNode)
        {
            // Directory and root nodes carry no parameter, so they are answered before the cast
            // below, which needs a parameter object.
            if (a_treeNode.treeItemType == TTreeItemTypes.itiTreeItemDirectory)
            {
                return "";
            }
            if (a_treeNode.treeItemType == TTreeItemTypes.itiTreeItemRoot)
            {
                return "";
            }

            // The explicit cast throws InvalidCastException if the node's parameter object does
            // not implement ITV4Parameter.
            ITV4Parameter my_iTP = (ITV4Parameter)a_treeNode.treeItemParameter;

            // Each case tests the whole value for equality, so a combined source matches only when
            // it is exactly one of the listed pairs; e.g. pdsFile | pdsDevice gives the
            // file-and-device text, while pdsDevice | pdsEdit falls to default.
            switch (my_iTP.parameterSource)
            {
                // A plain parameter source shows no tooltip text.
                case TParameterDataSource.pdsParameter:
                    return "";

                case TParameterDataSource.pdsDevice:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromDevice");
                case TParameterDataSource.pdsEdit:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromEdit");
                case TParameterDataSource.pdsFile:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFile"); 
                case TParameterDataSource.pdsMemopen:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromMemopen");
                case TParameterDataSource.pdsIO:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromIO");

                // The combined cases each pair the file source with exactly one other source.
                case TParameterDataSource.pdsFile | TParameterDataSource.pdsDevice:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndDevice");
                case TParameterDataSource.pdsFile | TParameterDataSource.pdsMemopen:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndMemopen");
                case TParameterDataSource.pdsFile | TParameterDataSource.pdsIO:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndIO");
                case TParameterDataSource.pdsFile | TParameterDataSource.pdsEdit:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndEdit");
                // Any other value or flag combination shows no tooltip.
                default:
                    return "";
            }
        }
    }
}
