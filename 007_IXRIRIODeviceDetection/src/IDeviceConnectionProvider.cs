using System.Collections.Generic;



namespace IXRIRIO.DeviceDetection

{
    /// <summary>

    /// Represents a device connection provider.

    /// </summary>

    interface IDeviceConnectionProvider

    {

        /// <summary>

        /// Returns all possible device connections for this device connection provider.

        /// Please note the return value IEnumerable<IDeviceConnection> is const during the lifetime of the IDeviceConnectionProvider object.

        /// </summary>

        IEnumerable<IDeviceConnection> possibleDeviceConnections { get; }
    }
}
