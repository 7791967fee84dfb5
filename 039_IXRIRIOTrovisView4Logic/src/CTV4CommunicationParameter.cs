/*
 * Runs one parameter through a read or write communication cycle as a small state machine: a
 * pre-function, then the transfer result, then a post-function. The state starts at NONE, and
 * pre-functions run only from NONE. The transfer methods record their outcome on the wrapped
 * parameter (error message, value, source, device time) and set the state. Post-functions run only
 * after TRANSFER_SUCCEEDED, so callers must go pre, transfer, post in that order and call reset
 * before the next cycle.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// This class will be used to run the communication engine.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID={parameter.id}, Name={parameter.name}, State={state}, communicationItem={communicationItem}, rawValue={Value} ")]
    internal class CTV4CommunicationParameter
    {
        /// <summary>
        /// TStateCommunication
        /// </summary>
        internal enum TStateCommunication
        {
            /// <summary>
            /// Starting state, and the state after reset; it is the only state from which
            /// executePreRead or executePreWrite do any work.
            /// </summary>
            NONE,
            /// <summary>
            /// Required by changeToAssigned; any other state makes that method return without
            /// changes.
            /// </summary>
            PRE_FUNCTION_SUCCEEDED,
            PRE_FUNCTION_FAILED,
            /// <summary>
            /// The only state from which executePostRead and executePostWrite invoke anything.
            /// </summary>
            TRANSFER_SUCCEEDED,
            TRANSFER_FAILED,
            TRANSFER_ABORTED,
            POST_FUNCTION_SUCCEEDED,
            POST_FUNCTION_FAILED
        }

        /// <summary>
        /// m_parameter
        /// </summary>
        private IBaseParameter m_parameter;
        /// <summary>
        /// m_state
        /// </summary>
        private TStateCommunication m_state;
        /// <summary>
        /// source from the parameter core source shall be not changed.
        /// </summary>
        private TParameterDataSource m_dataSource;
        /// <summary>
        /// database funktions.
        /// </summary>
        private CTV4DatabaseFunctions m_dbFunctions;

        /// <summary>
        /// CTV4CommunicationParameter
        /// </summary>
        /// <param name="a_parameter">a_parameter</param>
        /// <param name="a_dataSource">a_source</param>
        internal CTV4CommunicationParameter(IBaseParameter a_parameter, TParameterDataSource a_dataSource)
        {
            m_parameter = a_parameter;
            m_state = TStateCommunication.NONE;
            m_dataSource = a_dataSource;
            // The cast throws InvalidCastException if the parameter's database is another type,
            // and a null a_parameter fails here with NullReferenceException.
            m_dbFunctions = new CTV4DatabaseFunctions() { database = (CTV4BaseDatabase)a_parameter.database };
        }

        /// <summary>
        /// state
        /// </summary>
        internal TStateCommunication state { get { return m_state; } }

        /// <summary>
        /// getAPs
        /// </summary>
        /// <returns>parameters that directly depend on this parameter in communication.</returns>
        internal System.Collections.Generic.IEnumerable<IBaseParameter> getAPs()
        {
            // Hands back whatever the wrapped parameter reports; this class adds no filtering.
            return m_parameter.getDirectCommunicationDependetParameters();
        }

        /// <summary>
        /// parameter.communicationItem
        /// </summary>
        internal string communicationItem { get { return m_parameter.communicationItem; } }

        /// <summary>
        /// parameter which are handled.
        /// </summary>
        internal IBaseParameter parameter { get { return m_parameter; } }

        /// <summary>
        /// parameter.Value.
        /// </summary>
        internal string Value { get { return m_parameter.Value; } }

        /// <summary>
        /// executePreRead
        /// </summary>
        internal void executePreRead()
        {
            // Guards against running the pre-function twice in one cycle: after success or failure
            // the state is no longer NONE, so a repeat call does nothing until reset.
            if (m_state != TStateCommunication.NONE)
            {
                return;
            }
            // The delayMethodInvoker's boolean result alone decides between the two pre-function
            // states; nothing else is inspected.
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.preRead))
            {
                m_state = TStateCommunication.PRE_FUNCTION_SUCCEEDED;
            }
            else
            {
                m_state = TStateCommunication.PRE_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// executePreWrite
        /// </summary>
        internal void executePreWrite()
        {
            // Same single-run guard as executePreRead, so a parameter already prepared for reading
            // in this cycle is not prepared again for writing.
            if (m_state != TStateCommunication.NONE)
            {
                return;
            }
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.preWrite))
            {
                m_state = TStateCommunication.PRE_FUNCTION_SUCCEEDED;
            }
            else
            {
                m_state = TStateCommunication.PRE_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// assignReadedValue
        /// </summary>
        /// <param name="a_strValue">a_strValue</param>
        /// <param name="a_LastDeviceTime">lastDeviceTime of the parameter as excerpted from the device.</param>
        internal void assignReadedValue(string a_strValue, DateTime a_LastDeviceTime)
        {
            // Clears any earlier error before the new value is stored, so a failed cycle's message
            // does not survive a successful read. Unlike changeToAssigned there is no state check,
            // and the cast fails if the parameter does not implement ITV4Parameter.
            m_parameter.errorMessage = null;
            ((ITV4Parameter)m_parameter).setValueAndParameterSource(a_strValue, m_dataSource);
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            // Marks the transfer good so that executePostRead will run.
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }

        /// <summary>
        /// changeToAssigned.
        /// </summary>
        /// <param name="a_LastDeviceTime">lastDeviceTime of the parameter as excerpted from the device.</param>
        internal void changeToAssigned(DateTime a_LastDeviceTime)
        {
            // Acts only when the pre-function succeeded. The value is kept and only the source and
            // device time are updated, so a parameter whose pre-function failed keeps its old
            // source.
            if (m_state != TStateCommunication.PRE_FUNCTION_SUCCEEDED) { return; }
            m_parameter.errorMessage = null;
            ((ITV4Parameter)m_parameter).parameterSource = m_dataSource;
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }

        /// <summary>
        /// valueSuccessfullyWritten
        /// </summary>
        internal void valueSuccessfullyWritten()
        {
            // Sets the source but leaves lastDeviceTime untouched, unlike the read paths.
            m_parameter.errorMessage = null;
            ((ITV4Parameter)m_parameter).parameterSource = m_dataSource;
            m_state = TStateCommunication.TRANSFER_SUCCEEDED;
        }

        /// <summary>
        /// assignTransferError
        /// </summary>
        /// <param name="a_strErrorMessage">a_strErrorMessage</param>
        /// <param name="a_LastDeviceTime">lastDeviceTime of the parameter as excerpted from the device.</param>
        internal void assignTransferError(string a_strErrorMessage, DateTime a_LastDeviceTime)
        {
            // The device time is still stored on failure, so it records when the device answered
            // even without a value.
            m_parameter.errorMessage = a_strErrorMessage;
            ((ITV4Parameter)m_parameter).lastDeviceTime = a_LastDeviceTime;
            // Leaves the state outside TRANSFER_SUCCEEDED, so neither post-function runs for this
            // parameter.
            m_state = TStateCommunication.TRANSFER_FAILED;
        }

        /// <summary>
        /// transferAbort
        /// </summary>
        internal void transferAbort()
        {
            // No data is changed. The post-function guards then skip this parameter for the rest
            // of the cycle.
            m_state = TStateCommunication.TRANSFER_ABORTED;
        }

        /// <summary>
        /// preFunctionOfAPFailed
        /// </summary>
        internal void preFunctionOfAPFailed()
        {
            // Forces the failed pre-function state without invoking anything. This also stops
            // changeToAssigned and both post-functions from acting on this parameter in this
            // cycle.
            m_state = TStateCommunication.PRE_FUNCTION_FAILED;
        }

        /// <summary>
        /// executePostRead
        /// </summary>
        internal void executePostRead()
        {
            // Example: after assignTransferError the state is TRANSFER_FAILED, so this returns at
            // once and postRead is never invoked.
            if (m_state != TStateCommunication.TRANSFER_SUCCEEDED) { return; }
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.postRead))
            {
                m_state = TStateCommunication.POST_FUNCTION_SUCCEEDED;
            }
            else
            {
                m_state = TStateCommunication.POST_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// executePostWrite
        /// </summary>
        internal void executePostWrite()
        {
            if (m_state != TStateCommunication.TRANSFER_SUCCEEDED) { return; }
            // As with the pre-functions, the invoker's boolean result picks the final state for
            // this cycle.
            if (m_dbFunctions.database.delayMethodInvoker.invokeActionMethod(m_parameter.postWrite))
            {
                m_state = TStateCommunication.POST_FUNCTION_SUCCEEDED;
            }
            else
            {
                m_state = TStateCommunication.POST_FUNCTION_FAILED;
            }
        }

        /// <summary>
        /// reset m_state
        /// </summary>
        internal void reset()
        {
            // Needed between cycles because the pre-functions only start from NONE.
            m_state = TStateCommunication.NONE;
        }

        /// <summary>
        /// executePrePost
        /// </summary>
        /// <param name="a_prePostFunction">a_prePostFunction</param>
        internal void executePrePost(CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction)
        {
            // Routes a function code to the matching method, so each method's state guard still
            // applies.
            switch (a_prePostFunction)
            {
                case CTV4DatabaseFunctions.TPrePostFunction.preReadAction: executePreRead(); break;
                case CTV4DatabaseFunctions.TPrePostFunction.preWriteAction: executePreWrite(); break;
                case CTV4DatabaseFunctions.TPrePostFunction.postReadAction: executePostRead(); break;
                case CTV4DatabaseFunctions.TPrePostFunction.postWriteAction: executePostWrite(); break;
                // Any enum value besides the four handled ones raises a plain Exception rather
                // than being ignored.
                default:
                    throw new Exception("Unknown TPrePostFunction");
            }
        }
    }
}
