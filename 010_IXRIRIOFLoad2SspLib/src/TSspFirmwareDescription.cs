/*
 * Describes one firmware area: area count, version, address range, CRC, status, last update time
 * and update count, all settable only from inside the struct. parse converts strings and turns a
 * minute count into a DateTime. It then passes everything to the constructor, which checks the CRC
 * length and reverses the CRC bytes.
 */
using System;


using System.Linq;

using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SspLib
{
    public struct TSspFirmwareDescription
    {
        public byte areasCount { get; private set; }

        public uint startAddress { get; private set; }
        public uint length { get; private set; }

        public ushort version { get; private set; }

        /// <summary>
        /// Endness big
        /// </summary>
        public byte[] crc { get; private set; }

        public byte status { get; private set; }

        public DateTime lastUpdate { get; private set; }

        /// <summary>
        /// Built without the constructor, so lastUpdate stays at DateTime's default and updateCount
        /// at 0.
        /// </summary>
        public static TSspFirmwareDescription Empty
        {
            get
            {
                var emptyFirmwareDescription = new TSspFirmwareDescription()
                {
                    areasCount = 0,
                };
                emptyFirmwareDescription.crc = new byte[4];
                emptyFirmwareDescription.length = 0;
                emptyFirmwareDescription.startAddress = 0;
                emptyFirmwareDescription.status = 0;
                emptyFirmwareDescription.version = 0;
                return emptyFirmwareDescription;
            }
        }

        public uint endAddress
        {
            get
            {
                // The last address is inclusive: start 0x1000 with length 0x100 gives 0x10FF.
                return startAddress + length - 1;
            }
        }

        public bool isEmpty
        {
            get
            {
                // Only the address and length decide emptiness; the other fields may still be
                // non-zero.
                return (startAddress == 0 && length == 0);
            }
        }

        public byte updateCount { get; private set; }

        public TSspFirmwareDescription(byte a_nAreasCount, ushort a_nVersion, uint a_nStartAddress, uint a_nLength, byte[] a_nCRC, byte a_nStatus, DateTime a_lastUpdate, byte a_nUpdateCount)
            : this()
        {
            // A null array fails here with NullReferenceException, not ArgumentException.
            if (a_nCRC.Length != 4)
            {
                throw new ArgumentException("The crc must consists of 4 bytes!");
            }
            this.areasCount = a_nAreasCount;
            this.version = a_nVersion;
            this.startAddress = a_nStartAddress;
            this.length = a_nLength;
            this.crc = a_nCRC;
            this.status = a_nStatus;
            this.lastUpdate = a_lastUpdate;
            this.updateCount = a_nUpdateCount;

            // crc refers to the caller's array, so the caller's bytes are reversed in place too.
            Array.Reverse(crc);
        }

        internal static DateTime getInitialDateTime()
        {
            return new DateTime(2000, 1, 1);
        }

        public static TSspFirmwareDescription parse(string a_strAreasCount, string a_strVersion, string a_strStartAddress, string a_strLength, string a_strCRC, string a_strStatus, string a_strMinutesSinceFirstOfJanuary2000, string a_strUpdateCount)
        {
            DateTime lastUpdateDateTime = DateTime.MinValue;
            uint nMinutesSinceFirstOfJanuar2000 = uint.Parse(a_strMinutesSinceFirstOfJanuary2000);
            // uint.MaxValue marks a missing update time, and lastUpdate then stays
            // DateTime.MinValue. Otherwise "90" gives the base date plus 1 h 30 min.
            if (nMinutesSinceFirstOfJanuar2000 != uint.MaxValue)
            {
                lastUpdateDateTime = getInitialDateTime().AddMinutes(nMinutesSinceFirstOfJanuar2000);
            }
            // Each Parse throws on malformed or out-of-range text, and the decoded CRC must be
            // exactly 4 bytes.
            return new TSspFirmwareDescription(byte.Parse(a_strAreasCount), ushort.Parse(a_strVersion), uint.Parse(a_strStartAddress), uint.Parse(a_strLength), CHexEncoding.getBytes(a_strCRC), byte.Parse(a_strStatus), lastUpdateDateTime, byte.Parse(a_strUpdateCount));

        }


    }
}
