using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    /// <summary>
    /// Resolves an add-on's links to database values: "&amp;T12" is tree node 12, "&amp;12" parameter
    /// 12, and "&amp;name" the link that the links table gives the symbolic name. A parameter's value
    /// is a number where its text is one, else the text. applyDataEvent is raised when a parameter
    /// that was resolved changes its value.
    /// </summary>
    public class CLinkResolver : ILinkResolver
    {
        protected IBaseDatabase m_database;
        private ILinksTable m_linksTable;
        private HashSet<IBaseParameter> m_watchedParameters = new HashSet<IBaseParameter>();

        public event EventHandler applyDataEvent;

        public CLinkResolver(IBaseDatabase a_database, ILinksTable a_linksTable)
        {
            m_database = a_database;
            m_linksTable = a_linksTable;
        }

        public virtual object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            IBaseParameter parameter = getParameter(a_strVarName);
            if (parameter == null)
                throw new ArgumentException("Link " + a_strVarName + " names no parameter");
            if (m_watchedParameters.Add(parameter))
                parameter.parameterValueChangedEvent += parameter_parameterValueChangedEvent;
            double fValue;
            if (double.TryParse(parameter.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                return fValue;
            return parameter.Value;
        }

        /// <summary>The raw link of a link or symbolic name: "&amp;name" through the links table, else itself.</summary>
        public string getRawLink(string a_strLink)
        {
            string strLink = a_strLink.Trim();
            if (strLink.StartsWith("&") && m_linksTable != null)
            {
                string strRaw = m_linksTable.getRawLink(strLink.Substring(1));
                if (strRaw != null)
                    return strRaw.Trim();
            }
            return strLink;
        }

        /// <summary>The tree node of a tree link ("&amp;T12" or a symbolic name for one), null for any other link.</summary>
        public IBaseTreeNode getTreeNode(string a_strLink)
        {
            string strRaw = getRawLink(a_strLink);
            int nId;
            if (!strRaw.StartsWith("&T") || !int.TryParse(strRaw.Substring(2), out nId))
                return null;
            IBaseTreeNode node;
            return m_database.currentTreeTable.nodeDictionary.TryGetValue(nId, out node) ? node : null;
        }

        /// <summary>The parameter of a link: a tree link's node parameter, or the parameter of that id.</summary>
        public IBaseParameter getParameter(string a_strLink)
        {
            IBaseTreeNode node = getTreeNode(a_strLink);
            if (node != null)
                return node.treeItemParameter;
            string strRaw = getRawLink(a_strLink);
            int nId;
            IBaseParameter parameter;
            if (strRaw.StartsWith("&") && int.TryParse(strRaw.Substring(1), out nId) && m_database.currentParameterTable.parameters.TryGetValue(nId, out parameter))
                return parameter;
            return null;
        }

        /// <summary>Tells the layout to read its links again.</summary>
        public void onApplyData()
        {
            if (applyDataEvent != null)
                applyDataEvent(this, EventArgs.Empty);
        }

        private void parameter_parameterValueChangedEvent(IBaseParameter a_parameter, EventArgs e)
        {
            onApplyData();
        }
    }
}
