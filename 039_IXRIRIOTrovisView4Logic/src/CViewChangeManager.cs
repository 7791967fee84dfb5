/*
 * Collects change notifications from parameters, separators, directories and tree nodes into one
 * pending rebuild level. fireEvents then raises the single event that matches that level and
 * resets it. The level only rises, from nothing to parameters and tree visuals to all; only
 * clearPendingEvents lowers it. Parameter flag changes are recorded together with their old flags
 * and compared again when the events fire. Suspend and resume calls nest through a counter, and
 * while it is above zero, signals build up without firing unless a forced fire happens.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
    public class CViewChangeManager {
        /// <summary>
        /// Only the bits in this mask decide whether a flags change can force a full rebuild; other
        /// flag changes are ignored here.
        /// </summary>
        private const TParameterFlags VISIBLE_IMPORTANT_FLAGS = (TParameterFlags)8405373;
        /// <summary>
        /// When true, every parameter-level signal goes straight to a full rebuild.
        /// </summary>
        public bool isDatabaseVersion41OrNewer { get; set; }

        public event EventHandler parametersRebuildAndTreeVisualsEvent;
        public event EventHandler<CRebuildAllEventArgs> allChangedEvent;

        public event EventHandler rebuildNothingEvent;

        private TRebuildView m_RebuildView;
        private bool m_bRebuildAllByDatabaseChange;
        private Dictionary<IBaseParameter, TParameterFlags> m_ParameterFlagsChangedDict = new Dictionary<IBaseParameter, TParameterFlags>();

        public CViewChangeManager() {

        }

        internal void signalChangedParameterValue(IBaseParameter a_Parameter) {
            signalParameterUpdate();
        }

        /// <summary>
        /// Only the first old flags for a parameter are kept until the next fire. For example, if
        /// the flags go A to B and back to A, A is stored, and processParameterFlags finds A equal
        /// to A, so no rebuild happens.
        /// </summary>
        internal void singalChangedParameterFlags(IBaseParameter a_Parameter, TParameterFlags a_oldFlags) {
            if ((a_Parameter.parameterFlags & VISIBLE_IMPORTANT_FLAGS) != (a_oldFlags & VISIBLE_IMPORTANT_FLAGS)) {
                if (!m_ParameterFlagsChangedDict.ContainsKey(a_Parameter)) {
                    m_ParameterFlagsChangedDict.Add(a_Parameter, a_oldFlags);
                }
            }
        }

        internal void signalChangedParameterErrorMessage(IBaseParameter a_Parameter) {
            signalParameterUpdate();
        }

        internal void signalChangedParameterSource(IBaseParameter a_Parameter) {
            signalParameterUpdate();
        }

        internal void signalChangedParameterIconIndex(IBaseParameter a_Parameter) {
            signalParameterUpdate();
        }

        internal void singalChangedSeparatorFlags(IBaseSeparator a_Separator) {
            signalParameterUpdate();
        }

        internal void singalChangedDirectoryFlags(IBaseDirectory a_Directory) {
            signalRebuildAll();
        }

        internal void singalChangedTreeFlags(IBaseTreeNode a_TreeNode) {
            switch (a_TreeNode.treeItemType) {
                case TTreeItemTypes.DIRECTORY:
                    signalRebuildAll();
                break;
                case TTreeItemTypes.PARAMETER:
                    signalParameterUpdate();
                break;
                case TTreeItemTypes.SEPARATOR:
                    signalParameterUpdate();
                break;
            }
        }

        internal void signalRebuildAll() {
            m_RebuildView = TRebuildView.RebuildAll;
        }

        internal void signalChangedDatabase() {
            m_RebuildView = TRebuildView.RebuildAll;
            m_bRebuildAllByDatabaseChange = true;
        }

        /// <summary>
        /// Never lowers a pending RebuildAll; it only lifts RebuildNothing.
        /// </summary>
        internal void signalParameterUpdate() {
            if (isDatabaseVersion41OrNewer) {
                m_RebuildView = TRebuildView.RebuildAll;
                return;
            }
            if (m_RebuildView == TRebuildView.RebuildNothing) {
                m_RebuildView = TRebuildView.RebuildParametersAndTreeVisuals;
            }
        }

        private int m_nSuspendCounter = 0;

        /// <summary>
        /// a_bForce fires even while the event system is suspended.
        /// </summary>
        internal void fireEvents(bool a_bForce) {
            if (!a_bForce && m_nSuspendCounter > 0) {
                return;
            }

            // Runs before the switch, so a flags change that still differs can raise the level to
            // RebuildAll.
            processParameterFlags();

            switch (m_RebuildView) {
                case TRebuildView.RebuildNothing:
                    this.rebuildNothingEvent?.Invoke(this, EventArgs.Empty);
                break;

                case TRebuildView.RebuildParametersAndTreeVisuals:
                    this.parametersRebuildAndTreeVisualsEvent?.Invoke(this, EventArgs.Empty);
                break;

                case TRebuildView.RebuildAll:
                    // The database-change marker is passed once and then reset.
                    this.allChangedEvent?.Invoke(this, new CRebuildAllEventArgs(m_bRebuildAllByDatabaseChange));
                    m_bRebuildAllByDatabaseChange = false;
                break;
            }

            // Signals raised by handlers during the event are cleared here as well.
            clearPendingEvents();
        }

        private void processParameterFlags() {
            foreach(KeyValuePair<IBaseParameter, TParameterFlags> entry in m_ParameterFlagsChangedDict) {
                if ((entry.Key.parameterFlags & VISIBLE_IMPORTANT_FLAGS) != (entry.Value & VISIBLE_IMPORTANT_FLAGS)) {
                    signalRebuildAll();
                }
            }
        }

        public void clearPendingEvents() {
            m_RebuildView = TRebuildView.RebuildNothing;
            m_ParameterFlagsChangedDict.Clear();
        }

        internal void suspendEventSystem() {
            m_nSuspendCounter++;
        }

        /// <summary>
        /// The counter never goes below zero. fireEvents is called on every resume, but it does
        /// nothing until the last matching resume.
        /// </summary>
        internal void resumeEventSystem() {
            if (m_nSuspendCounter > 0) {
                m_nSuspendCounter--;
            }
            fireEvents(false);
        }

    }
}
