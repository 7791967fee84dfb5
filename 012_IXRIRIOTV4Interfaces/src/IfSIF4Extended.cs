/*
 * Extends the core data interface with reading from and writing to a stream, a reported error
 * status, and disposal.
 */
using System;
using System.IO;
using System.Runtime;

using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TV4Interfaces
{
    public interface IfSIF4Extended : IfSIF4DataCore, IDisposable
    {
        void readFromStream(Stream a_stream);

        RWParameterErrorEnum errorEnum { get; }

        bool requiresParentDirectoryDataForReading { get; }

        void writeToStream(Stream a_stream);
    }
}
