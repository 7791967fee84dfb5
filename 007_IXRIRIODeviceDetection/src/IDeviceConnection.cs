using System.Collections.Generic;



using IXRIRIO.BaseInterfacesAndTypes;



namespace IXRIRIO.DeviceDetection

{
    /// <summary>

    /// Represents a device connection (TCP-Scan, MasterInterface-Scan...)

    /// </summary>

    interface IDeviceConnection

    {

        /// <summary>

        /// Returns the connection type of this IDeviceConnection object.

        /// </summary>

        IConnectionType connectionTyp { get; }

        /// <summary>

        /// Returns the connection info of this IDeviceConnection object.

        /// </summary>

        CConnectionInfo connectionInfo { get; }

        /// <summary>

        /// Detects any device connected via this IDeviceConnection object.

        /// Returned objects may be of the following types:

        /// CSecondaryBusCommPort, CECOMPortDevInfo, CPhoenixContactComPort, CWiPortComPort, CTCOMDeviceInfo, 

        /// IModuleInterface, IConverterInterface, ICManagedMasterInterface, ICManagedComPort, ICManagedSerialCommPort, ICManagedTCPCommPort, 

        /// CMIPnPDeviceInfo, COPCDeviceInfo, CDACDeviceInfo, COPCUADeviceInfo.

        /// </summary>

        IEnumerable<CDetectedDeviceInfo> detectDevices();
    }
}
