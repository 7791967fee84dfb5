using System;
using System.Collections.Generic;

using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Represents a service which performs communication tasks regarding external devices.
	/// </summary>
	public interface IDeviceCommunicationService
	{
		/// <summary>
		/// Begins connecting the selected devices to a physically connected device.
		/// </summary>
		/// <param name="a_callback">
		/// Delegate method to be called completion of the asynchronous operation.
		/// First parameter indicates success, second parameter an optional error message.
		/// </param>
		void BeginConnectToDevice(Action<bool, string> a_callback);

		/// <summary>
		/// Begins disconnecting the selected devices from a physically connected device.
		/// </summary>
		/// <param name="a_callback">
		/// Delegate method to be called completion of the asynchronous operation.
		/// First parameter indicates success, second parameter an optional error message.
		/// </param>
		void BeginDisconnectFromDevice(Action<bool, string> a_callback);

		/// <summary>
		/// Begins reading the selected parameter from the device asynchronously.
		/// </summary>
		/// <param name="a_parameterId">The parameter ID whose value is to be read.</param>
		/// <param name="a_callback">
		/// Delegate method to be called upon completion of the asynchronous operation.
		/// First parameter indicates success, second parameter an optional error message and
		/// third parameter the read text value or <see langword="null"/> if not successful.
		/// </param>
		void BeginRead(string a_parameterId, Action<bool, string, string> a_callback);

		/// <summary>
		/// Begins reading all parameters from the device asynchronously.
		/// </summary>
		/// <param name="a_callback">
		/// Delegate method to be called completion of the asynchronous operation.
		/// First parameter indicates success, second parameter an optional error message.
		/// </param>
		void BeginReadDevice(Action<bool, string> a_callback);

		/// <summary>
		/// Begins writing all <see cref="IParameterNode"/>s contained in the given nodes
		/// to the physically connected device.
		/// </summary>
		/// <param name="a_treeNodes">The nodes to search for contained <see cref="IParameterNode"/> to be written.</param>
		/// <param name="a_callback">
		/// Delegate method to be called completion of the asynchronous operation.
		/// First parameter indicates success, second parameter an optional error message.
		/// </param>
		void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback);
	}
}
