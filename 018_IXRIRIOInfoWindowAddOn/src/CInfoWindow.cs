/*
 * Builds one dockable add-on window from a definition file. The constructor reads the file into a
 * data model and sets its language. It then creates a link resolver over the database and the
 * model's links table, and a value resolver. Next it registers the optional host command. Last it
 * hands the layout this control and the value resolver. The link resolver's applyDataEvent is
 * raised again as this control's own, so anything bound to the window follows data changes. The
 * IAddOnWindow properties read straight from the model's main table.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// A dockable info window built from a definition file (see CInfoWindowDataModel): its layout
    /// shows texts, images and link buttons over the module's parameters. It resolves the layout's
    /// links itself (symbolic names through _LINKS), and its _MAIN CommandName, if given, is a host
    /// command that asks the host to show it.
    /// </summary>
    public class CInfoWindow : UserControl, IAddOnWindow, ILinkResolver
    {
        private CInfoWindowDataModel m_dataModel;
        private CLinkResolver m_linkResolver;
        private CBaseValueResolver m_valueResolver;
        private CInfoWindowManagerControl m_ctrlLayout = new CInfoWindowManagerControl();

        public IApplicationRemoteControl applicationRemoteControl { get; private set; }

        public event EventHandler applyDataEvent;
        public event EventHandler visiblityRequestedEvent;

        public CInfoWindow(IBaseDatabase a_database, string a_strFile)
        {
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(a_strFile);
            m_dataModel = new CInfoWindowDataModel(dataset);
            // The language is set before the layout is built, so the first texts already come out
            // in the database's language.
            m_dataModel.rm.setLanguage(a_database.language);
            m_linkResolver = new CLinkResolver(a_database, m_dataModel.linksTable);
            // The event is raised again with this control as sender, so listeners that subscribe
            // to the window never deal with the inner resolver.
            m_linkResolver.applyDataEvent += (s, e) => { if (applyDataEvent != null) applyDataEvent(this, EventArgs.Empty); };
            // The value resolver gets this control, not m_linkResolver, as its link resolver.
            m_valueResolver = new CBaseValueResolver(m_dataModel.rm, this);
            // The as cast yields null when the host gives no such value or a value of another
            // type; then no command is registered.
            applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // A command is registered only when the main table names one and the host offers
            // remote control; running it just raises visiblityRequestedEvent.
            if (!string.IsNullOrEmpty(m_dataModel.mainTable.commandName) && applicationRemoteControl != null)
                applicationRemoteControl.registerCommand(m_dataModel.mainTable.commandName, new Action(() =>
                {
                    if (visiblityRequestedEvent != null)
                        visiblityRequestedEvent(this, EventArgs.Empty);
                }));

            Content = m_ctrlLayout;
            m_ctrlLayout.init(m_dataModel.windowTable, this, m_valueResolver, Path.GetDirectoryName(a_strFile));
            a_database.languageChangedEvent += (s, e) =>
            {
                // Texts are switched first and the layout is rebuilt afterwards, so the rebuilt
                // layout picks up the new language.
                m_dataModel.rm.setLanguage(a_database.language);
                m_ctrlLayout.rebuild();
            };
        }

        /// <summary>The tree node of a tree link or symbolic name (without the leading &amp;), null for any other.</summary>
        public IBaseTreeNode getTreeNodeByName(string a_strName)
        {
            // The & is added here, so a caller passing "Pump1" makes the resolver look up
            // "&Pump1".
            return m_linkResolver.getTreeNode("&" + a_strName);
        }

        public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            return m_linkResolver.getCurrentValueAsObject(a_strVarName, a_lastPropertyValue);
        }

        public Guid guid { get { return m_dataModel.mainTable.guid; } }
        public TDockSituations defaultDock { get { return m_dataModel.mainTable.defaultDock; } }
        public TDockSituations allowedDocking { get { return m_dataModel.mainTable.allowedDocking; } }
        public Guid mergeWithWindow { get { return m_dataModel.mainTable.mergeWithWindow; } }
        public int order { get { return m_dataModel.mainTable.order; } }
        public FrameworkElement frameworkElement { get { return this; } }
        /// <summary>
        /// A missing title becomes an empty string before parsing.
        /// </summary>
        public string windowTitle { get { return m_valueResolver.parseText(m_dataModel.mainTable.windowTitle ?? "", false); } }
        public Size requestedSize { get { return new Size(m_dataModel.mainTable.requestedWidth, m_dataModel.mainTable.requestedHeight); } }
    }
}
