/*
 * Represents one Oracle parameter of an export data record, with the value to be exported and an
 * export state derived from it. The item gets its mapping entry at construction and may be bound
 * to a TrovisView parameter later. Validate recomputes ExportState when the Oracle value is set,
 * when a parameter is bound, and when the bound parameter changes. GetStatusInfo turns error
 * states into translated messages. Mapping rules override the value through SetExportValue, which
 * sets the Manipulated state that automatic validation then leaves alone. StatusInfoInvalidated
 * tells listeners to re-read the status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.MappingFile;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia.Model
{
    [DebuggerDisplay("{OracleParameterId}={OracleParameterValue}   [{ExportState}]")]
    public class RenvirexExportDataRecordItem : CNotifyPropertyChangedObject, IDisposable, INotifyStatusInfo
    {
        /// <summary>
        /// Resource keys passed to the language manager for the error texts of GetStatusInfo.
        /// </summary>
        internal const String CHECK_FAILED = @"CheckFailed";
        internal const String MISSING_MAPPING_ENTRY = @"MissingMappingEntry";
        internal const String MISSING_REQUIRED_ORACLE_PARAM_VALUE = @"MissingRequiredOracleParameterValue";
        internal const String MISSING_REQUIRED_TV4_PARAM_VALUE = @"MissingRequiredTV4ParameterValue";

        private RenvirexExportDataRecordItemStates m_exportState;
        private ParameterMappingEntry m_paramMappingEntry;
        private IBaseParameter m_trovisViewParameter;
        private String m_trovisViewParameterName;

        public event EventHandler StatusInfoInvalidated;

        /// <summary>
        /// Reads only the first status entry, which is enough because GetStatusInfo yields at most
        /// one. Gives an empty string when there is no error.
        /// </summary>
        public String ErrorMessage
        {
            get
            {
                StatusInfo statusInfo = GetStatusInfo().FirstOrDefault();

                if (statusInfo != null && statusInfo.Severity == StatusSeverity.Error)
                {
                    return statusInfo.Text;
                }

                return String.Empty;
            }
        }

        public RenvirexExportDataRecordItemStates ExportState
        {
            get
            {
                return m_exportState;
            }

            private set
            {
                // The event fires here only when setProperty returns true.
                if (this.setProperty(ref m_exportState, value, nameof(this.ExportState)))
                {
                    this.StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The object that last set the state through SetExportValue or SetState; the mapping rules
        /// pass their class name.
        /// </summary>
        public Object ExportStateManipulator { get; private set; }

        public String ExportValue { get; private set; }

        public Boolean HasError
        {
            get
            {
                return this.GetStatusInfo().Any(a_statusInfo => a_statusInfo.Severity == StatusSeverity.Error);
            }
        }

        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// False when no mapping entry exists; otherwise tests the IsRequired bit of the entry's
        /// flags.
        /// </summary>
        public Boolean IsExportValueRequired
        {
            get
            {
                return m_paramMappingEntry != null && (m_paramMappingEntry.Flags & ParameterMappingEntryFlags.IsRequired) == ParameterMappingEntryFlags.IsRequired;
            }
        }

        public String OracleParameterId { get; }

        public String OracleParameterValue { get; private set; }

        public RenvirexExportDataRecordItemOrigin Origin { get; private set; }

        public Boolean ShouldOnlyBeChecked
        {
            get
            {
                return m_paramMappingEntry != null && (m_paramMappingEntry.Flags & ParameterMappingEntryFlags.CheckOnly) == ParameterMappingEntryFlags.CheckOnly;
            }
        }

        public String TrovisViewParameterId => m_paramMappingEntry?.TrovisViewParameterId;

        public String TrovisViewParameterName
        {
            get
            {
                return m_trovisViewParameterName;
            }

            set
            {
                this.setProperty(ref m_trovisViewParameterName, value, nameof(this.TrovisViewParameterName));
            }
        }

        public IBaseTreeNode TrovisViewParameterTreeNode { get; private set; }

        /// <summary>
        /// Throws for a blank id. The mapping entry is stored before SetOracleParameterValue
        /// because the validation it runs reads IsExportValueRequired. With no TrovisView parameter
        /// bound yet, the item ends in a missing-value, missing-mapping or missing-parameter state.
        /// </summary>
        public RenvirexExportDataRecordItem(String a_oracleParameterId, String a_oracleParameterValue, ParameterMappingEntry a_paramMappingEntry, RenvirexExportDataRecordItemOrigin a_origin)
        {
            if (String.IsNullOrWhiteSpace(a_oracleParameterId))
            {
                throw new ArgumentNullException(@"The oracle parameter id may not be null or empty!");
            }

            m_paramMappingEntry = a_paramMappingEntry;
            // Both the export value and the id are trimmed; a null value stays null.
            this.ExportValue = a_oracleParameterValue?.Trim();
            this.OracleParameterId = a_oracleParameterId.Trim();

            this.SetOracleParameterValue(this.ExportValue, a_origin);
        }

        private void TrovisViewParameterValueOrFlagsChangedEventHandler(IBaseParameter a_sender, EventArgs a_args)
        {
            // Changes on the bound parameter always take the user-interaction branch of Validate,
            // which also replaces a Manipulated state.
            this.Validate(true);
        }

        public void Dispose()
        {
            // Only unsubscribes from the bound parameter; nothing is subscribed when
            // SetTrovisViewParameter never received a parameter.
            if (m_trovisViewParameter != null)
            {
                m_trovisViewParameter.parameterFlagsChangedEvent -= this.TrovisViewParameterValueOrFlagsChangedEventHandler;
                m_trovisViewParameter.parameterValueChangedEvent -= this.TrovisViewParameterValueOrFlagsChangedEventHandler;
            }
        }

        /// <summary>
        /// Yields one Error entry, with a fresh Guid, for each of the four error states and nothing
        /// for any other state.
        /// </summary>
        public IEnumerable<StatusInfo> GetStatusInfo()
        {
            switch (this.ExportState)
            {
                case RenvirexExportDataRecordItemStates.MissingMappingEntry:
                {
                    yield return new StatusInfo(String.Format(LorraViaResources.LanguageManager.getString(RenvirexExportDataRecordItem.MISSING_MAPPING_ENTRY), this.OracleParameterId), StatusSeverity.Error, Guid.NewGuid(), this);
                    yield break;
                }

                case RenvirexExportDataRecordItemStates.MissingRequiredOracleParameterValue:
                {
                    yield return new StatusInfo(String.Format(LorraViaResources.LanguageManager.getString(RenvirexExportDataRecordItem.MISSING_REQUIRED_ORACLE_PARAM_VALUE), this.OracleParameterId), StatusSeverity.Error, Guid.NewGuid(), this);
                    yield break;
                }

                case RenvirexExportDataRecordItemStates.MissingRequiredTV4ParameterValue:
                {
                    yield return new StatusInfo(LorraViaResources.LanguageManager.getString(RenvirexExportDataRecordItem.MISSING_REQUIRED_TV4_PARAM_VALUE), StatusSeverity.Error, Guid.NewGuid(), this);
                    yield break;
                }

                case RenvirexExportDataRecordItemStates.TrovisViewParameterError:
                {
                    // The analyzer returns null when the parameter is no longer flagged invalid,
                    // and throws for parameter types it does not handle.
                    yield return new StatusInfo(TrovisViewParamaterErrorAnalyzer.GetTranslatedErrorMessage(m_trovisViewParameter), StatusSeverity.Error, Guid.NewGuid(), this);
                }
                yield break;
            }
        }

        internal String GetMappedTrovisViewValue(String a_oracleValue)
        {
            // Translates an Oracle value through the entry's SapValueMapping. Without an entry or
            // mapping, or when the lookup yields null, the Oracle value itself is returned.
            return m_paramMappingEntry?.SapValueMapping?[a_oracleValue] ?? a_oracleValue;
        }

        internal void SetExportValue(String a_exportValue, Object a_caller)
        {
            this.ExportValue = a_exportValue;
            // Marking the item Manipulated makes later automatic validation keep this state; only
            // changes on the bound parameter replace it.
            this.ExportState = RenvirexExportDataRecordItemStates.Manipulated;
            this.ExportStateManipulator = a_caller;
        }

        internal void SetOracleParameterValue(String a_oracleParameterValue, RenvirexExportDataRecordItemOrigin a_origin)
        {
            // The export value is reset to the Oracle value before validating. An item that is
            // already Manipulated keeps that state while taking the new value.
            this.ExportValue = a_oracleParameterValue;
            this.OracleParameterValue = a_oracleParameterValue;
            this.Origin = a_origin;

            this.Validate();
        }

        internal void SetState(RenvirexExportDataRecordItemStates a_exportState, Object a_caller)
        {
            this.ExportState = a_exportState;
            this.ExportStateManipulator = a_caller;
        }

        internal void SetTrovisViewParameter(IBaseParameter a_trovisViewParameter)
        {
            if (a_trovisViewParameter == null)
            {
                // HINT: This can happen for whatever reason, check the parameter id and make sure the mapping file contains this entry!
                return;
            }

            m_trovisViewParameter = a_trovisViewParameter;

            this.TrovisViewParameterName = m_trovisViewParameter.name;

            // Prefers the first tree node that is both writeable and visible, and falls back to
            // any visible one. With no database the node stays null.
            this.TrovisViewParameterTreeNode = a_trovisViewParameter.database?.currentTreeTable.getParameterTreeNodes(m_trovisViewParameter).Where(a_treeNode => a_treeNode.isTreeNodeWriteable && a_treeNode.isTreeNodeVisible).FirstOrDefault();

            if (this.TrovisViewParameterTreeNode == null)
            {
                this.TrovisViewParameterTreeNode = a_trovisViewParameter.database?.currentTreeTable.getParameterTreeNodes(m_trovisViewParameter).Where(a_treeNode => a_treeNode.isTreeNodeVisible).FirstOrDefault();
            }

            // The export value is pushed into the parameter before the handlers are attached, so
            // this write does not reach the user-interaction validation. A blank export value
            // leaves the parameter's own value in place.
            if (!String.IsNullOrWhiteSpace(this.ExportValue))
            {
                m_trovisViewParameter.Value = this.ExportValue;
            }

            m_trovisViewParameter.parameterFlagsChangedEvent += this.TrovisViewParameterValueOrFlagsChangedEventHandler;
            m_trovisViewParameter.parameterValueChangedEvent += this.TrovisViewParameterValueOrFlagsChangedEventHandler;

            this.Validate();
        }

        /// <summary>
        /// Two paths: automatic validation, run after a value or parameter is set, and user
        /// validation, run from the parameter's change events. The automatic path treats blank or
        /// "-/-" as missing. It reports a missing value only when both the Oracle value and the
        /// parameter value are missing. Otherwise it checks the mapping entry, the parameter and
        /// its invalid flag, in that order.
        /// </summary>
        private void Validate(Boolean a_IsInvokedByUserInteraction = false)
        {
            if (!a_IsInvokedByUserInteraction)
            {
                if (this.ExportState == RenvirexExportDataRecordItemStates.Manipulated)
                {
                    return;
                }

                // Example: an Oracle value of "-/-" with a parameter value of "5" skips this block
                // and is judged by the mapping checks below.
                if (String.IsNullOrWhiteSpace(this.OracleParameterValue) || this.OracleParameterValue.Trim() == @"-/-")
                {
                    if (String.IsNullOrWhiteSpace(m_trovisViewParameter?.Value) || m_trovisViewParameter.Value.Trim() == @"-/-")
                    {
                        if (this.IsExportValueRequired)
                        {
                            this.ExportState = RenvirexExportDataRecordItemStates.MissingRequiredOracleParameterValue;
                        }
                        else
                        {
                            this.ExportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingOracleParamValue;
                        }

                        // Raised explicitly as well, so listeners are told even when the state did
                        // not change.
                        this.StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);

                        return;
                    }
                }

                if (m_paramMappingEntry == null)
                {
                    this.ExportState = RenvirexExportDataRecordItemStates.MissingMappingEntry;
                }
                else if (m_trovisViewParameter == null)
                {
                    this.ExportState = RenvirexExportDataRecordItemStates.NotExportableDueToMissingTV4Param;
                }
                else if (m_trovisViewParameter.invalidFlag)
                {
                    this.ExportState = RenvirexExportDataRecordItemStates.TrovisViewParameterError;
                }
                else
                {
                    this.ExportState = RenvirexExportDataRecordItemStates.ReadyForExport;
                }
            }
            else
            {
                // This path uses the parameter without a null check. It is only reached through
                // handlers attached after a parameter was bound.
                if (m_trovisViewParameter.invalidFlag)
                {
                    this.ExportState = RenvirexExportDataRecordItemStates.TrovisViewParameterError;
                }
                else
                {
                    // Only required items can end in MissingRequiredTV4ParameterValue; optional
                    // ones become ready even with a blank parameter value.
                    if (this.IsExportValueRequired)
                    {
                        if (String.IsNullOrWhiteSpace(m_trovisViewParameter.Value) || m_trovisViewParameter.Value.Trim() == @"-/-")
                        {
                            this.ExportState = RenvirexExportDataRecordItemStates.MissingRequiredTV4ParameterValue;

                            this.StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);

                            return;
                        }
                    }

                    this.ExportState = RenvirexExportDataRecordItemStates.ReadyForExport;
                }
            }

            // When the state changed, listeners receive this notification in addition to the one
            // from the ExportState setter.
            this.StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);
        }
    }
}
