using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
	public partial class CTV4ApplicationControlManager
	{
		/// <summary>
		/// Runs the module's menu entry a_nIndex. An entry that talks to the device while no device
		/// is connected is remembered by name and a connect is started; the communication-done
		/// handler calls this again once connected.
		/// </summary>
		public void executeMENUEntryFunction(int a_nIndex)
		{
			m_strLastMENUEntryFunctionName = m_Database.currentMenuTable.names[a_nIndex];
			bool bNeedsCommunication = a_nIndex < m_Database.currentMenuTable.needsCommunication.Length && m_Database.currentMenuTable.needsCommunication[a_nIndex];
			if (bNeedsCommunication && (!communicationManager.communicationThread.isServerConnected || !communicationManager.communicationThread.isDeviceConnectionOpen))
			{
				m_currentOperation = TOperation.connectAndExecuteMENUEntryFunction;
				communicationManager.doCommunication(TCommunicationCommand.connect, m_EditConnectGuid);
				return;
			}
			m_currentOperation = TOperation.none;
			m_Database.delayMethodInvoker.invokeActionMethod(m_Database.currentMenuTable.executeEntry, a_nIndex);
			fireEvents();
		}
	}
}
