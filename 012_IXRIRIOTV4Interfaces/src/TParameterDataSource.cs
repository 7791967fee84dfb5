using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Flags combine, so one value can record several sources; File skips bits 0x20 and 0x40.
    /// </summary>
    [Flags]
    public enum TParameterDataSource
    {
        None = 0x0,
        Default = 0x1,
        Device = 0x2,
        Memopen = 0x4,
        Edit = 0x8,
        IO = 0x10,
        File = 0x80
    }
}
