/*
 * Flag values for where parameter data came from; each base member is one bit, so sources combine
 * with bitwise OR, and the later members are aliases.
 */
using System;

namespace IXRIRIO.TV4Interfaces
{
    [Flags]
    public enum TParameterDataSource
    {
        None = 0x0,
        Default = 0x1,
        Device = 0x2,
        Memopen = 0x4,
        Edit = 0x8,
        IO = 0x10,
        File = 0x80,

        // The callers' other names for the same sources
        pdsParameter = None, Unknown = None,
        defaultValue = Default, calculatedValue = Default,
        pdsDevice = Device, deviceDataSource = Device, deviceValue = Device, normalParameter = Device, paramDataSource_fromDevice = Device,
        pdsMemopen = Memopen, memoryModuleDataSource = Memopen, MemoryModule = Memopen,
        pdsEdit = Edit, deviceValueEdited = Edit, vis_user = Edit, User = Edit, Settings = Edit,
        ReadBack = Device, RemoteSettings = Device,
        pdsIO = IO,
        pdsFile = File
    }
}
