using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS
{
    /// <summary>
    /// This class is for manageing a group of parameters on the server side.
    /// The main task is to keep track of which parameters have changed since the last update.
    /// </summary>
    internal class CTCPGroup
    {
        /// <summary>
        /// Holds one entry per parameter, in the same order. Entries start at 0, so a parameter
        /// whose timeStamp is still 0 is never reported.
        /// </summary>
        long[] m_nLastUpdateTimeStamps;

        internal string groupName { get; private set; }
        internal GroupAction groupAction { get; set; }

        internal IList<CReadWriteParameter> parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// a_strData may be null. When given, it must have at least as many entries as there are
        /// IDs.
        /// </summary>
        internal CTCPGroup(string a_strGroupName, string[] a_strParameterIDs, string [] a_strData)
        {
            groupAction = GroupAction.NOTHING;
            groupName = a_strGroupName;
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>(a_strParameterIDs.Length);
            m_nLastUpdateTimeStamps = new long[a_strParameterIDs.Length];
            for (int i = 0; i < a_strParameterIDs.Length; i++)
            {
                m_nLastUpdateTimeStamps[i] = 0;
                CReadWriteParameter parameter = new CReadWriteParameter();
                parameter.id = a_strParameterIDs[i];
                if (a_strData != null)
                    parameter.data = a_strData[i];
                parameters.Add(parameter);
            }
            this.parameters = parameters;
        }

        /// <summary>
        /// Get a list of parameters that have changed since the last update.
        /// This method is not threadsafe. No other TCPCommands like
        /// ReadGroupCyclicRegister, IsDeviceConnected or setDeviceData should get
        /// into another thread while this method is executed.
        /// </summary>
        /// <param name="a_strIDs">The output array with all the IDs that have changed</param>
        /// <param name="a_strData">The corresponding values for all the IDs.</param>
        /// <param name="a_errorEnum">The errors that happened while reading the parameters.</param>
        /// <param name="a_strErrorText">The error messages if an error occured.</param>
        /// <param name="a_nTimeStamp">The timestamp of the last
        ///                            access to the parameter. In milliseconds relative to LabView starttime.</param>
        internal void getUpdateGroupData(out string[] a_strIDs, out string[] a_strData,
                                         out RWParameterErrorEnum[] a_errorEnum,
                                         out string[] a_strErrorText,
                                         out long[] a_nTimeStamp)
        {
            // Values are returned only for READ_ASYNC and CYCLIC. For other actions a_strData is
            // null, but IDs, errors and timestamps are still reported.
            bool bReadUPNPData = groupAction == GroupAction.READ_ASYNC || groupAction == GroupAction.CYCLIC;

            List<string> idList = new List<string>(this.parameters.Count);
            List<string> dataList = null;
            if (bReadUPNPData)
                dataList = new List<string>(this.parameters.Count);
            List<RWParameterErrorEnum> errorEnumList = new List<RWParameterErrorEnum>(this.parameters.Count);
            List<string> errorTextList = new List<string>(this.parameters.Count);
            List<long> timeStampList = new List<long>(this.parameters.Count);

            int i = 0;
            foreach (CReadWriteParameter parameter in this.parameters)
            {
                // A parameter is reported when its timestamp differs from the last reported one.
                // The new timestamp is then stored, so each change appears once. All output arrays
                // share the same index order.
                if (parameter.timeStamp != m_nLastUpdateTimeStamps[i])
                {
                    m_nLastUpdateTimeStamps[i] = parameter.timeStamp;
                    timeStampList.Add(m_nLastUpdateTimeStamps[i]);
                    idList.Add(parameter.id);
                    if (bReadUPNPData)
                        dataList.Add(parameter.data);
                    errorEnumList.Add(parameter.errorEnum);
                    errorTextList.Add(parameter.errorText);
                }
                i++;
            }
            a_strIDs = idList.ToArray();
            a_strData = null;
            if (bReadUPNPData)
                a_strData = dataList.ToArray();
            a_errorEnum = errorEnumList.ToArray();
            a_strErrorText = errorTextList.ToArray();
            a_nTimeStamp = timeStampList.ToArray();
        }
    }
}
