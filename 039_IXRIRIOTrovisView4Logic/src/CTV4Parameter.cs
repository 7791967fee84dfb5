/*
 * Adds view-side behaviour to three parameter kinds (string, value and combo). Each keeps a data
 * source that records where its current value came from, a display colour and a last device time,
 * and passes the base class change hooks on to one static helper. When a value changes, the helper
 * checks that the call comes from the one bound thread, derives the data source from the
 * database's current action, and then signals the database's view change manager if one exists.
 * Changes to the error flag also go to the current tree table, so it can keep track of parameters
 * with errors. The three classes repeat the same members and differ in base class, edit delegate
 * type, abstractness and value range support.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Logic shared by the three parameter classes below; its only state is the thread ID recorded
    /// by the first thread check.
    /// </summary>
    internal static class CStaticTV4ParameterHelper
    {
        /// <summary>
        /// Callers pass the flags from before the change while the parameter already holds the new
        /// ones, so comparing the two shows what changed; the view change manager is told about
        /// every flag change.
        /// </summary>
        internal static void onParameterFlagsChanged(IBaseParameter a_Parameter, CTV4TreeTable a_treeTable, TParameterFlags a_oldFlags)
        {
            ((CTV4BaseDatabase)a_treeTable.database).viewChangeManager?.singalChangedParameterFlags(a_Parameter, a_oldFlags);
            // The errorExists bit is compared as a boolean in the old and new flags, so changes to
            // other bits never reach the tree table; old flags without the bit and new flags with
            // it lead to parameterStatusFlagWasSet, the reverse to parameterStatusFlagWasDeleted.
            if (((a_oldFlags & TParameterFlags.errorExists) != 0) != ((a_Parameter.parameterFlags & TParameterFlags.errorExists) != 0))
            {
                if ((a_Parameter.parameterFlags & TParameterFlags.errorExists) == TParameterFlags.errorExists)
                {
                    a_treeTable.parameterStatusFlagWasSet(a_Parameter);
                }
                else
                {
                    a_treeTable.parameterStatusFlagWasDeleted(a_Parameter);
                }
            }
        }
        /// <summary>
        /// The data source is derived before the value signal goes out, so a source change is
        /// signalled ahead of the value change; a false flag skips derivation, which lets
        /// setValueAndParameterSource keep the source it assigns itself.
        /// </summary>
        internal static void onParameterValueChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter, bool a_bSetParameterSourceAccordingToCurrentAction)
        {
            checkThreadAccess();
            if (a_bSetParameterSourceAccordingToCurrentAction == true)
            {
                setParameterSourceAccordingToCurrentAction(a_database, a_tv4Parameter);
            }
            a_database.viewChangeManager?.signalChangedParameterValue(a_tv4Parameter);
        }
        /// <summary>
        /// With the value unchanged there is nothing to report, but the call still enforces the
        /// single-thread rule.
        /// </summary>
        internal static void onParameterValueNotChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            checkThreadAccess();
        }
        /// <summary>
        /// Maps the database's current action to a data source. The checks run in order and do not
        /// stop at a match, so a later one overwrites an earlier one: an action carrying both the
        /// write and the general bits ends as deviceValue. If nothing matches, the source stays as
        /// it was; each assignment goes through the parameterSource setter, which raises events and
        /// marks the parameter modified when the value differs.
        /// </summary>
        internal static void setParameterSourceAccordingToCurrentAction(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            checkThreadAccess();
            // This check and the next need an exact match, while write and general are tested as
            // single bits.
            if (a_database.tv4Action == TTV4Action.actionLoadDefault)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.calculatedValue;
            }
            // During a plain load only a parameter whose actionFlag is clear switches to
            // calculatedValue; one with the flag set keeps its source unless a later check
            // applies.
            if ((a_database.tv4Action == TTV4Action.actionLoad) && (!a_tv4Parameter.actionFlag))
            {
                // can only be caused by recalculation
                a_tv4Parameter.parameterSource = TParameterDataSource.calculatedValue;
            }
            if ((a_database.tv4Action & TTV4Action.actionWrite) == TTV4Action.actionWrite)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.deviceValueEdited;
            }
            if ((a_database.tv4Action & TTV4Action.actionGeneral) == TTV4Action.actionGeneral)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.deviceValue;
            }
        }
        /// <summary>
        /// Binds the helper to the first thread that calls it and throws InvalidOperationException,
        /// with the current stack trace in the message, on any other thread. The ID sits in a
        /// static field, so the binding covers every parameter of every database for the life of
        /// the process and is never reset.
        /// </summary>
        private static void checkThreadAccess()
        {
            if (m_nThreadID == -1)
            {
                m_nThreadID = Thread.CurrentThread.ManagedThreadId;
            }
            if (m_nThreadID != Thread.CurrentThread.ManagedThreadId)
            {
                throw new InvalidOperationException("Cross Threading access. Callstack:" + Environment.NewLine + new StackTrace().ToString());
            }
        }
        /// <summary>
        /// No thread check here; the write bit and the general bit each set deviceValueEdited, any
        /// other action leaves the source alone, and the view change manager is signalled in every
        /// case if it exists.
        /// </summary>
        internal static void onErrorMessageChanged(CTV4BaseDatabase a_database, ITV4Parameter a_tv4Parameter)
        {
            if ((a_database.tv4Action & TTV4Action.actionWrite) == TTV4Action.actionWrite)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.deviceValueEdited;
            }
            if ((a_database.tv4Action & TTV4Action.actionGeneral) == TTV4Action.actionGeneral)
            {
                a_tv4Parameter.parameterSource = TParameterDataSource.deviceValueEdited;
            }
            a_database.viewChangeManager?.signalChangedParameterErrorMessage(a_tv4Parameter);
        }
        /// <summary>
        /// Runs after the base class has loaded its default. A parameter with
        /// keepUnchangedByLoadingDefaultFlag is left alone unless the load is forced; a forced load
        /// resets its source and error message but not its modified flag.
        /// </summary>
        internal static void loadDefault(ITV4Parameter a_tv4Parameter, bool a_bForceDefault)
        {
            if (a_tv4Parameter.keepUnchangedByLoadingDefaultFlag)
            {
                if (a_bForceDefault == true)
                {
                    a_tv4Parameter.parameterSource = TParameterDataSource.defaultValue;
                    a_tv4Parameter.errorMessage = null;
                }
            }
            else
            {
                // modifiedFlag has to be cleared after the source assignment, because the
                // parameterSource setter sets it to true whenever the source really changes.
                a_tv4Parameter.parameterSource = TParameterDataSource.defaultValue;
                a_tv4Parameter.errorMessage = null;
                a_tv4Parameter.modifiedFlag = false;
            }
        }
        /// <summary>
        /// Formats a packed ARGB int as lower-case hex with two digits per channel, alpha first.
        /// Each shift is masked to one byte, so negative input works as well: 0x7F102030 gives
        /// "0x7f102030" and -1 gives "0xffffffff".
        /// </summary>
        internal static string getColorString(int a_Color)
        {
            byte alpha = (byte)((a_Color >> 24) & 0xFF);
            byte red = (byte)((a_Color >> 16) & 0xFF);
            byte green = (byte)((a_Color >> 8) & 0xFF);
            byte blue = (byte)((a_Color >> 0) & 0xFF);
            return "0x" + alpha.ToString("x2") + red.ToString("x2") + green.ToString("x2") + blue.ToString("x2");
        }
        /// <summary>
        /// -1 means no thread is bound yet; checkThreadAccess stores the caller's thread ID on its
        /// first call.
        /// </summary>
        static private int m_nThreadID = -1;
    }

    /// <summary>
    /// String parameter with data source, colour and device time. It has no value range: both range
    /// bounds read as NaN and reject assignment.
    /// </summary>
    public abstract class CTV4StringParameter : CStringParameter, ITV4Parameter
    {
        public CTV4StringParameter(CBaseParameterTable a_table)
            : base(a_table)
        {
            // With colour 0 the defaultColor column shows 0x00000000.
            this.defaultColor = 0;
            return;
        }
        /// <summary>
        /// Each new parameter starts as defaultValue; only the parameterSource setter changes it
        /// after that.
        /// </summary>
        private TParameterDataSource m_ParameterSource = TParameterDataSource.defaultValue;
        /// <summary>
        /// Passed to the helper on each value change; it is false only while
        /// setValueAndParameterSource assigns Value.
        /// </summary>
        private bool m_bSetParameterSourceAccordingToCurrentAction = true;

        /// <summary>
        /// Packed ARGB colour, read as text through getValue with the defaultColor column.
        /// </summary>
        public int defaultColor
        {
            get;
            set;
        }

        private DateTime m_lastDeviceTime;
        /// <summary>
        /// Raises lastDeviceTimeChangedEvent only when the new time differs from the stored one;
        /// assigning the same time again raises nothing.
        /// </summary>
        public DateTime lastDeviceTime
        {
            get
            {
                return m_lastDeviceTime;
            }
            set
            {
                if (value != m_lastDeviceTime)
                {
                    m_lastDeviceTime = value;
                    lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler lastDeviceTimeChangedEvent;



        public delegate IEditActionResult doEditDelegate(CStringParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);
        /// <summary>
        /// The field is static, so one delegate serves all string parameters; it must be assigned
        /// before the first doEdit call, because doEdit invokes it without a null check.
        /// </summary>
        private static doEditDelegate m_DoEditFunction = null;
        public static doEditDelegate editDelegate
        {
            get
            {
                return m_DoEditFunction;
            }
            set
            {
                m_DoEditFunction = value;
            }
        }

        /// <summary>
        /// Hands the edit to the static delegate together with this parameter, the tree node and
        /// the delayed operations list, and returns its result unchanged.
        /// </summary>
        public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
        }
        
        public TParameterDataSource parameterSource
        {
            get
            {
                return m_ParameterSource;
            }

            // On a real change this raises parameterSourceChanged, signals the view change manager
            // and then sets modifiedFlag; assigning the current source again raises only
            // parameterSourceNotChanged.
            set
            {
                if (m_ParameterSource != value)
                {
                    m_ParameterSource = value;
                    onDataSourceChanged();
                    modifiedFlag = true;
                }
                else
                {
                    onDataSourceNotChanged();
                }
            }
        }

        /// <summary>
        /// Derives the source from the current action at once, outside any value change; m_database
        /// must be a CTV4BaseDatabase, or the cast throws.
        /// </summary>
        public void setParameterSourceAccordingToCurrentAction()
        {
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
        }

        public event EventHandler parameterSourceChanged;

        public event EventHandler parameterSourceNotChanged;

        /// <summary>
        /// False tells callers to ignore defaultRangeMin and defaultRangeMax, which stay NaN for
        /// strings.
        /// </summary>
        public bool parameterHasValueRange
        {
            get
            {
                return false;
            }
        }

        public double defaultRangeMin
        {
            get
            {
                return Double.NaN;
            }
            set
            {
                // Any attempt to set a range bound throws NotSupportedException.
                throw new NotSupportedException();
            }
        }

        public double defaultRangeMax
        {
            get
            {
                return Double.NaN;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The base default load runs first and its result is returned; the helper then applies its
        /// rules for source, error message and modified flag, which do not affect that result.
        /// </summary>
        public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
        {
            bool result = base.loadDefault(a_bForceDefault, a_bCheckValid);
            CStaticTV4ParameterHelper.loadDefault(this, a_bForceDefault);
            return result;
        }

        /// <summary>
        /// Answers two extra columns itself, parameterSource as the enum member name and
        /// defaultColor as hex through getColorString; any other column name goes to the base
        /// class.
        /// </summary>
        public override string getValue(string a_strColumnField)
        {
            if (a_strColumnField == "parameterSource")
            {
                return parameterSource.ToString();
            }
            if (a_strColumnField == "defaultColor")
            {
                return CStaticTV4ParameterHelper.getColorString(this.defaultColor);
            }
            return base.getValue(a_strColumnField);
        }

        /// <summary>
        /// Derivation is switched off while Value is assigned, so if that assignment triggers
        /// onParameterValueChanged the helper does not pick a source from the action; the given
        /// source is assigned afterwards, whether or not the value changed.
        /// </summary>
        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
        {
            m_bSetParameterSourceAccordingToCurrentAction = false;
            Value = a_strValue;
            m_bSetParameterSourceAccordingToCurrentAction = true;
            parameterSource = a_parameterSource;
        }

        /// <summary>
        /// Local subscribers hear of the change before the view change manager does.
        /// </summary>
        protected void onDataSourceChanged()
        {
            parameterSourceChanged?.Invoke(this, EventArgs.Empty);
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterSource(this);
        }
        protected void onDataSourceNotChanged()
        {
            parameterSourceNotChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Base handling runs first; the helper then needs the database's current tree table, which
        /// must be a CTV4TreeTable.
        /// </summary>
        protected override void onParameterFlagsChanged(TParameterFlags a_oldFlags)
        {
            base.onParameterFlagsChanged(a_oldFlags);
            CStaticTV4ParameterHelper.onParameterFlagsChanged(this, (CTV4TreeTable)this.m_database.currentTreeTable, a_oldFlags);
        }
        /// <summary>
        /// The helper gets this instance's derivation flag, which is false only inside
        /// setValueAndParameterSource.
        /// </summary>
        protected override void onParameterValueChanged()
        {
            base.onParameterValueChanged();
            CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)this.m_database, this, m_bSetParameterSourceAccordingToCurrentAction);
        }
        protected override void onParameterValueNotChanged()
        {
            base.onParameterValueNotChanged();
            CStaticTV4ParameterHelper.onParameterValueNotChanged((CTV4BaseDatabase)this.m_database, this);
        }
        protected override void onErrorMessageChanged()
        {
            base.onErrorMessageChanged();
            CStaticTV4ParameterHelper.onErrorMessageChanged((CTV4BaseDatabase)this.m_database, this);
        }
        /// <summary>
        /// Icon index changes go straight to the view change manager without passing through the
        /// helper.
        /// </summary>
        protected override void onIconIndexChanged()
        {
            base.onIconIndexChanged();
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterIconIndex(this);
        }
    }
    
    /// <summary>
    /// Numeric variant: unlike the string and combo classes it reports a value range, and its range
    /// bounds are plain settable properties that stay NaN until assigned.
    /// </summary>
    public class CTV4ValueParameter : CValueParameter,
                                      ITV4Parameter
    {
        public CTV4ValueParameter(CBaseParameterTable a_table)
            : base(a_table)
        {
            this.defaultColor = 0;
            return;
        }
        private TParameterDataSource m_ParameterSource = TParameterDataSource.defaultValue;
        private bool m_bSetParameterSourceAccordingToCurrentAction = true;
        
        public double defaultRangeMin
        {
            get;
            set;
        } = Double.NaN;
        public double defaultRangeMax
        {
            get;
            set;
        } = Double.NaN;

        public int defaultColor
        {
            get;
            set;
        }

        private DateTime m_lastDeviceTime;
        public DateTime lastDeviceTime
        {
            get
            {
                return m_lastDeviceTime;
            }
            set
            {
                if (value != m_lastDeviceTime)
                {
                    m_lastDeviceTime = value;
                    lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler lastDeviceTimeChangedEvent;



        public delegate IEditActionResult doEditDelegate(CValueParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);
        /// <summary>
        /// A separate static delegate with a CValueParameter signature; assigning the string or
        /// combo delegate does not set this one.
        /// </summary>
        private static doEditDelegate m_DoEditFunction = null;
        public static doEditDelegate editDelegate
        {
            get
            {
                return m_DoEditFunction;
            }
            set
            {
                m_DoEditFunction = value;
            }
        }

        /// <summary>
        /// Throws NullReferenceException if editDelegate has not been assigned.
        /// </summary>
        public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
        }

        public TParameterDataSource parameterSource
        {
            get
            {
                return m_ParameterSource;
            }

            // When parameterSourceChanged fires, this assignment has not yet set modifiedFlag.
            set
            {
                if (m_ParameterSource != value)
                {
                    m_ParameterSource = value;
                    onDataSourceChanged();
                    modifiedFlag = true;
                }
                else
                {
                    onDataSourceNotChanged();
                }
            }
        }

        public void setParameterSourceAccordingToCurrentAction()
        {
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
        }

        public event EventHandler parameterSourceChanged;

        public event EventHandler parameterSourceNotChanged;
        /// <summary>
        /// Always true, so callers may use defaultRangeMin and defaultRangeMax for this type.
        /// </summary>
        public bool parameterHasValueRange
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The helper resets only source, error message and modified flag; defaultRangeMin and
        /// defaultRangeMax are not touched here.
        /// </summary>
        public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
        {
            bool result = base.loadDefault(a_bForceDefault, a_bCheckValid);
            CStaticTV4ParameterHelper.loadDefault(this, a_bForceDefault);
            return result;
        }


        public override string getValue(string a_strColumnField)
        {
            if (a_strColumnField == "parameterSource")
            {
                return parameterSource.ToString();
            }
            if (a_strColumnField == "defaultColor")
            {
                return CStaticTV4ParameterHelper.getColorString(this.defaultColor);
            }
            return base.getValue(a_strColumnField);
        }

        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
        {
            m_bSetParameterSourceAccordingToCurrentAction = false;
            Value = a_strValue;
            m_bSetParameterSourceAccordingToCurrentAction = true;
            parameterSource = a_parameterSource;
        }

        protected void onDataSourceChanged()
        {
            parameterSourceChanged?.Invoke(this, EventArgs.Empty);
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterSource(this);
        }
        protected void onDataSourceNotChanged()
        {
            parameterSourceNotChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void onParameterFlagsChanged(TParameterFlags a_oldFlags)
        {
            base.onParameterFlagsChanged(a_oldFlags);
            CStaticTV4ParameterHelper.onParameterFlagsChanged(this, (CTV4TreeTable)this.m_database.currentTreeTable, a_oldFlags);
        }
        /// <summary>
        /// When this is reached from setValueAndParameterSource, the helper skips source derivation
        /// and only checks the thread and signals the value change.
        /// </summary>
        protected override void onParameterValueChanged()
        {
            base.onParameterValueChanged();
            CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)this.m_database, this, m_bSetParameterSourceAccordingToCurrentAction);
        }
        protected override void onParameterValueNotChanged()
        {
            base.onParameterValueNotChanged();
            CStaticTV4ParameterHelper.onParameterValueNotChanged((CTV4BaseDatabase)this.m_database, this);
        }
        protected override void onErrorMessageChanged()
        {
            base.onErrorMessageChanged();
            CStaticTV4ParameterHelper.onErrorMessageChanged((CTV4BaseDatabase)this.m_database, this);
        }
        protected override void onIconIndexChanged()
        {
            base.onIconIndexChanged();
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterIconIndex(this);
        }
    }

    /// <summary>
    /// Combo variant: like the string parameter it reports no value range, and its bounds read as
    /// NaN and reject assignment.
    /// </summary>
    public class CTV4ComboParameter : CComboParameter,
                                      ITV4Parameter
    {
        public CTV4ComboParameter(CBaseParameterTable a_table)
            : base(a_table)
        {
            this.defaultColor = 0;
            return;
        }
        private TParameterDataSource m_ParameterSource = TParameterDataSource.defaultValue;
        private bool m_bSetParameterSourceAccordingToCurrentAction = true;

        public int defaultColor
        {
            get;
            set;
        }

        private DateTime m_lastDeviceTime;
        public DateTime lastDeviceTime
        {
            get
            {
                return m_lastDeviceTime;
            }
            set
            {
                if (value != m_lastDeviceTime)
                {
                    m_lastDeviceTime = value;
                    lastDeviceTimeChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler lastDeviceTimeChangedEvent;



        /// <summary>
        /// The delegate takes a CComboParameter, so one handler serves every combo parameter.
        /// </summary>
        public delegate IEditActionResult doEditDelegate(CComboParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);
        private static doEditDelegate m_DoEditFunction = null;
        public static doEditDelegate editDelegate
        {
            get
            {
                return m_DoEditFunction;
            }
            set
            {
                m_DoEditFunction = value;
            }
        }

        public override IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            return m_DoEditFunction(this, a_treeNode, a_delayedOperations);
        }

        public TParameterDataSource parameterSource
        {
            get
            {
                return m_ParameterSource;
            }

            // Same change rule as the other two classes: the events and view signal come first,
            // modifiedFlag after, and only on a real change.
            set
            {
                if (m_ParameterSource != value)
                {
                    m_ParameterSource = value;
                    onDataSourceChanged();
                    modifiedFlag = true;
                }
                else
                {
                    onDataSourceNotChanged();
                }
            }
        }

        public void setParameterSourceAccordingToCurrentAction()
        {
            CStaticTV4ParameterHelper.setParameterSourceAccordingToCurrentAction((CTV4BaseDatabase)m_database, this);
        }

        public event EventHandler parameterSourceChanged;

        public event EventHandler parameterSourceNotChanged;

        public bool parameterHasValueRange
        {
            get
            {
                return false;
            }
        }

        public double defaultRangeMin
        {
            get
            {
                return Double.NaN;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public double defaultRangeMax
        {
            get
            {
                return Double.NaN;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// For a non-forced load of a parameter marked keepUnchangedByLoadingDefaultFlag, only the
        /// base load takes effect.
        /// </summary>
        public override bool loadDefault(bool a_bForceDefault, bool a_bCheckValid)
        {
            bool result = base.loadDefault(a_bForceDefault, a_bCheckValid);
            CStaticTV4ParameterHelper.loadDefault(this, a_bForceDefault);
            return result;
        }

        public override string getValue(string a_strColumnField)
        {
            if (a_strColumnField == "parameterSource")
            {
                return parameterSource.ToString();
            }
            if (a_strColumnField == "defaultColor")
            {
                return CStaticTV4ParameterHelper.getColorString(this.defaultColor);
            }
            return base.getValue(a_strColumnField);
        }

        public void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource)
        {
            m_bSetParameterSourceAccordingToCurrentAction = false;
            Value = a_strValue;
            m_bSetParameterSourceAccordingToCurrentAction = true;
            parameterSource = a_parameterSource;
        }

        protected void onDataSourceChanged()
        {
            parameterSourceChanged?.Invoke(this, EventArgs.Empty);
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterSource(this);
        }
        protected void onDataSourceNotChanged()
        {
            parameterSourceNotChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void onParameterFlagsChanged(TParameterFlags a_oldFlags)
        {
            base.onParameterFlagsChanged(a_oldFlags);
            CStaticTV4ParameterHelper.onParameterFlagsChanged(this, (CTV4TreeTable)this.m_database.currentTreeTable, a_oldFlags);
        }
        protected override void onParameterValueChanged()
        {
            base.onParameterValueChanged();
            CStaticTV4ParameterHelper.onParameterValueChanged((CTV4BaseDatabase)this.m_database, this, m_bSetParameterSourceAccordingToCurrentAction);
        }
        protected override void onParameterValueNotChanged()
        {
            base.onParameterValueNotChanged();
            CStaticTV4ParameterHelper.onParameterValueNotChanged((CTV4BaseDatabase)this.m_database, this);
        }
        protected override void onErrorMessageChanged()
        {
            base.onErrorMessageChanged();
            CStaticTV4ParameterHelper.onErrorMessageChanged((CTV4BaseDatabase)this.m_database, this);
        }
        protected override void onIconIndexChanged()
        {
            base.onIconIndexChanged();
            ((CTV4BaseDatabase)this.m_database).viewChangeManager?.signalChangedParameterIconIndex(this);
        }
    }
}
