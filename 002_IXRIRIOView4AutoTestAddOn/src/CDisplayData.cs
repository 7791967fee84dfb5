/*
 * Fetches a display's contents from one of two sources and keeps them as bands of bytes in
 * DisplayData. Over SSP, tree nodes given by id are read asynchronously through the application's
 * remote control, and each node's hex value becomes one band. Over SPI, a display sniffer on a COM
 * port is read synchronously and its buffer is cut into 8 bands of 128 bytes. Completion is
 * reported through the callback passed in, and getDisplayDataString turns the last result into
 * text.
 */
using DisplaySnifferGUI;
using IXRIRIO.Common;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOn
{
    internal class CDisplayData
    {
        private Action m_callback;
        private Action m_failedCallback;
        private ITestEnvironmentProvider m_TestEnvironmentProvider;
        private List <IBaseTreeNode> m_TreeNodesToRead = null;
        private CDisplaySnifferConnector m_SerialPort = null;
        /// <summary>
        /// Forwarded to the provider on every access rather than stored here.
        /// </summary>
        internal IApplicationRemoteControl appRemoteControl
        {
            get
            {
                return m_TestEnvironmentProvider.appRemoteControl;
            }
        }
        internal IBaseDatabase database
        {
            get
            {
                return m_TestEnvironmentProvider.database;
            }
        }
        internal bool isDisplayDataActual { get; set; } = false;
        internal List<byte[]> DisplayData { get; private set; } = null;
        public byte [] DisplayBytes { get; private set; } = null;
        /// <summary>
        /// Without a port name no connector is created, and getDisplayDataViaSPI then returns
        /// false. Errors raised while creating the connector propagate to the caller.
        /// </summary>
        public CDisplayData(ITestEnvironmentProvider a_TestEnvironmentProvider, string a_strComPort)
        {
            m_TestEnvironmentProvider = a_TestEnvironmentProvider;
            if (a_strComPort != null)
            {
                try
                {
                    m_SerialPort = new CDisplaySnifferConnector(a_strComPort);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        public void getDisplayDataViaSSP(Action a_Callback, List<int> a_TreenodeIds, Action a_FailedCallback)
        {
            m_callback = a_Callback;
            m_failedCallback = a_FailedCallback;
            m_TreeNodesToRead = new List<IBaseTreeNode>();
            for(int i=0; i < a_TreenodeIds.Count(); i++) 
            {
                // The nodes keep the order of the ids, and that order becomes the band order in
                // DisplayData. An unknown id throws before any read begins.
                m_TreeNodesToRead.Add(database.currentTreeTable.nodeDictionary[a_TreenodeIds[i]]);
            }
            // This call only begins the read; DisplayData is filled later in
            // readDisplayParamCallback, or a_FailedCallback is called before a_Callback.
            appRemoteControl.beginReadTreeNodes(m_TreeNodesToRead, false, false, false, true, CAsyncCommResult.wrap(readDisplayParamCallback), "");
        }
        public bool getDisplayDataViaSPI(Action a_Callback)
        {
            // Any failure, including a missing connector or a short buffer, is caught: false is
            // returned, isDisplayDataActual is set to false and the callback is not called.
            try
            {
                // DisplayData is replaced before the fetch, so after a failure it holds an empty
                // or partial list. Only the first 1024 bytes (8 × 128) of the buffer are used.
                DisplayData = new List<byte[]>();
                m_callback = a_Callback;
                m_SerialPort.fetchDisplayData();
                DisplayBytes = m_SerialPort.getDisplayBuffer();
                for (int i=0; i<8; i++)
                {
                    byte[] l_DisplayData = new byte[128];
                    for (int j=0; j<128; j++)
                    {
                        l_DisplayData[j] = DisplayBytes[i * 128 + j];
                    }
                    DisplayData.Add(l_DisplayData);                    
                }
                isDisplayDataActual = true;
            }
            catch (Exception)
            {
                isDisplayDataActual = false;
                return false;
            }
            // Invoked outside the try, so an exception thrown by the callback reaches the caller
            // instead of turning into false.
            m_callback.Invoke();
            return true;

        }
        private void readDisplayParamCallback(AsyncCommResult a_result, bool a_bVersionConverted, Object a_tag)
        {
            // On failure both callbacks run, the failed one first, and DisplayData and
            // isDisplayDataActual keep their previous values.
            if (a_result != AsyncCommResult.SUCCESSFUL || m_TreeNodesToRead.Any(node => node.treeItemParameter.errorMessage != null))
            {
                m_failedCallback.Invoke();
                m_callback.Invoke();
                return;
            }
            DisplayData = new List<byte[]>();
            for (int i=0; i < m_TreeNodesToRead.Count(); i++)
            {
                DisplayData.Add(CHexEncoding.getBytes(m_TreeNodesToRead[i].treeItemParameter.Value));
            }
            isDisplayDataActual = true;
            m_callback.Invoke();
        }
        /// <summary>
        /// "SSP" joins the raw node values with ';' (for example "0A" and "FF" give "0A;FF") and
        /// needs at least one node read by getDisplayDataViaSSP. "SPI" turns each band into text
        /// with CHexEncoding.getString, joined the same way. Any other setting, compared
        /// case-sensitively, gives "".
        /// </summary>
        public string getDisplayDataString(string a_CommSettings )
        {
            string l_strData = "";
            if (a_CommSettings == "SSP")
            {
                for (int i=0; i<m_TreeNodesToRead.Count()-1; i++)
                {
                    l_strData = l_strData + m_TreeNodesToRead[i].treeItemParameter.Value + ";";
                }
                l_strData = l_strData + m_TreeNodesToRead[m_TreeNodesToRead.Count() - 1].treeItemParameter.Value;
            }
            else if (a_CommSettings == "SPI")
            {
                for (int i = 0; i < DisplayData.Count(); i++)
                {
                    byte[] l_bbuffer = DisplayData[i];
                    l_strData = l_strData + CHexEncoding.getString(l_bbuffer);
                    if (i < DisplayData.Count() - 1)
                    {
                        l_strData = l_strData + ";";
                    }
                }
            }
            return l_strData;
        }
    }
}
