/*
 * Keeps an in-memory image of one address range of a memory pen EEPROM, with an optional two-byte
 * CRC stored at a separate address. A block is built from an explicit range or from a token
 * string. readBlock fills the image from an IMemPenCommunication and checks the CRC, and
 * writeBlock sends the image back and then writes a freshly computed CRC. Between those calls,
 * getData and setData convert single CCommunicationCommand values between the raw bytes and the
 * command's text parameter, applying byte order, mask and shift. containsCommand picks the block a
 * command falls into, and isPartelyUsedByCommands tells whether the commands leave any bits of the
 * block uncovered.
 */
namespace IXRIRIO.SdcMemoryPen
{
    using BaseResourceManager;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// This class represents a block of memory
    /// that is limited by address and length.
    /// A CRC calculation may be stored in the
    /// memory before the block.
    /// One instance of this class does a complete CRC check
    /// on read operations.
    /// </summary>
    internal class CEEpromBlock
    {
        /// <summary>
        /// Image of the block's bytes, indexed from m_nAddress; its length fixes the data range,
        /// and readBlock replaces the array with whatever the read returns.
        /// </summary>
        private byte[] m_data;
        private int m_nAddress;
        /// <summary>
        /// Selects which of the pen's two EEPROMs the block and its CRC are read from and written
        /// to.
        /// </summary>
        private bool m_bInLargeEEProm;
        /// <summary>
        /// When true, the two CRC bytes at m_nCRCAddress are checked on read and rewritten on
        /// write, and length counts them.
        /// </summary>
        private bool m_bHasCRC;
        private CBaseLanguageResourceManager m_rm;
        /// <summary>
        /// Only set when m_bHasCRC is true; otherwise it stays 0 and is never used.
        /// </summary>
        private int m_nCRCAddress;
        /// <summary>
        /// Caller's progress callback, kept for the duration of one readBlock or writeBlock so that
        /// progressCallback can forward to it.
        /// </summary>
        private progressDelegate m_progressDelegate;
        private bool m_bCRCCommunication;       // this flag indicates that the next command is crc communication

        /// <summary>
        /// length of this block including CRC
        /// </summary>
        public int length
        {
            get
            {
                // The CRC bytes are not part of m_data but are transferred too, so they count
                // towards the total progress reported for the block.
                if (m_bHasCRC)
                {
                    return m_data.Length + 2;
                }
                else
                {
                    return m_data.Length;
                }
            }
        }
        /// <summary>
        /// Constructor to read CRC checked blocks
        /// </summary>
        /// <param name="a_nAddress"></param>
        /// <param name="a_nLength"></param>
        /// <param name="a_nCRCAdddress"></param>
        /// <param name="a_bInLargeEEprom"></param>
        /// <param name="a_rm"></param>
        public CEEpromBlock(int a_nAddress, int a_nLength, int a_nCRCAdddress, bool a_bInLargeEEprom, CBaseLanguageResourceManager a_rm)
        {
            // Every block built this way carries a CRC; a_nLength is the data length without the
            // two CRC bytes.
            m_rm = a_rm;
            m_nAddress = a_nAddress;
            m_data = new byte[a_nLength];
            m_nCRCAddress = a_nCRCAdddress;
            m_bInLargeEEProm = a_bInLargeEEprom;
            m_bHasCRC = true;
        }
        /// <summary>
        /// Constructor to read from token string (see SDC file)
        /// </summary>
        /// <param name="a_strToken">can be [s|l][CRCaddress=]addr1:addr2</param>
        public CEEpromBlock(string a_strToken, CBaseLanguageResourceManager a_rm)
        {
            this.m_rm = a_rm;
            // The first character is taken as the EEPROM flag and is always stripped; "s" selects
            // the small EEPROM and any other character selects the large one.
            if (a_strToken.StartsWith("s"))
            {
                m_bInLargeEEProm = false;
            } else
            {
                m_bInLargeEEProm = true;
            }
            a_strToken = a_strToken.Substring(1);

            // An "=" splits off a leading CRC address; without it the block has no CRC.
            int idx = a_strToken.IndexOf("=");
            if (idx < 0)
            {
                m_bHasCRC = false;
            } else
            {
                m_bHasCRC = true;
                m_nCRCAddress = Int32.Parse(a_strToken.Substring(0, idx));
                a_strToken = a_strToken.Substring(idx + 1);
            }
            int nSepIdx;
            nSepIdx = a_strToken.IndexOf(":");
            // Both addresses are inclusive, so "s100=10:19" gives CRC address 100, start 10 and a
            // 10-byte buffer (19 - 10 + 1).
            m_nAddress = Int32.Parse(a_strToken.Substring(0, nSepIdx));
            m_data = new byte[Int32.Parse(a_strToken.Substring(nSepIdx + 1)) - m_nAddress + 1];
        }
        /// <summary>
        /// Returns true, if parts of the command is in the data area of this class.
        /// </summary>
        /// <param name="a_command"></param>
        /// <returns></returns>
        public bool containsCommand(CCommunicationCommand a_command)
        {
            // A command in the other EEPROM never matches, even if its address lies in range.
            if (m_bInLargeEEProm != a_command.largeEeprom)
            {
                return false;
            }
            if (a_command.address < m_nAddress)
            {
                return false;
            }
            // Only the first byte of the command decides membership; the last valid address is
            // m_nAddress + m_data.Length - 1.
            if (a_command.address > m_nAddress + m_data.Length - 1)
            {
                return false;
            }
            // A value that starts inside the block but runs past its end throws instead of
            // returning false. For a block from 10 to 19, a 4-byte value at 18 ends at 22 > 20 and
            // throws.
            if (a_command.address + a_command.byteLength > m_nAddress + m_data.Length)
            {
                throw new Exception("Data overflows CRC area");
            }
            return true;
        }

        /// <summary>
        /// Reads the complete block from the memory pen including CRC check.
        /// </summary>
        /// <param name="a_memPenCommunication"></param>
        /// <param name="a_progressDelegate"></param>
        public void readBlock(IMemPenCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {
            // The delegate and phase flag must be set before the first read, because
            // progressCallback reads both during the transfer.
            m_progressDelegate = a_progressDelegate;
            m_bCRCCommunication = false;
            byte[] data = a_memPenCommunication.read(m_nAddress, m_data.Length, m_bInLargeEEProm, progressCallback);
            // A null result leaves the previous image in place and skips the CRC check without
            // raising an error.
            if (data != null)
            {
                m_data = data;

                if (m_bHasCRC)
                {
                    // The CRC is computed over the freshly read data before the stored CRC is
                    // fetched, so the comparison covers exactly what was just read.
                    ushort crc = makeCrc();
                    // From here on, progress is reported after the data bytes, as the CRC transfer
                    // follows them.
                    m_bCRCCommunication = true;
                    byte[] crcData = a_memPenCommunication.read(m_nCRCAddress, 2, m_bInLargeEEProm, progressCallback);
                    if (crcData != null)
                    {
                        // The stored CRC is decoded in BitConverter's byte order, the same order
                        // writeBlock uses to store it.
                        UInt16 crcRead = BitConverter.ToUInt16(crcData, 0);
                        if (crc != crcRead)
                        {
                            throw new Exception(m_rm.getString("strCRCError"));
                        }
                    }
                }
            }
        }

        internal void writeBlock(IMemPenCommunication a_memPenCommunication, progressDelegate a_progressDelegate)
        {
            m_progressDelegate = a_progressDelegate;
            // The data is written first with plain progress, then the CRC phase continues counting
            // after the data bytes.
            m_bCRCCommunication = false;
            a_memPenCommunication.write(m_nAddress, m_data, m_bInLargeEEProm, progressCallback);

            if (m_bHasCRC)
            {
                // The CRC is computed from the current image, so every setData change made before
                // this call is covered.
                ushort crc = makeCrc();
                byte[] crcData = BitConverter.GetBytes(crc);
                m_bCRCCommunication = true;
                a_memPenCommunication.write(m_nCRCAddress, crcData, m_bInLargeEEProm, progressCallback);
            }
        }
  
        /// <summary>
        /// Maps progress of each single transfer onto the whole block. With 10 data bytes, CRC
        /// progress 1 is reported as 11, so the count runs up to length.
        /// </summary>
        private void progressCallback(int a_nByteProgress, out bool a_bAbort)
        {
            // Without a caller delegate the transfer is never aborted.
            a_bAbort = false;
            int nByteProgress;
            if (m_bCRCCommunication)
            {
                nByteProgress = m_data.Length + a_nByteProgress;
            } else
            {
                nByteProgress = a_nByteProgress;
            }
            if (m_progressDelegate != null)
            {
                m_progressDelegate(nByteProgress, out a_bAbort);
            }
        }


        /// <summary>
        /// Calculate a 16bit CRC that starts with 0xFFFF and polynomial 0xA001
        /// </summary>
        /// <returns>CRC of the block data</returns>
        private UInt16 makeCrc()
        {
            // Reflected CRC-16 bitwise: each byte is XORed into the low byte, then eight times the
            // value is shifted right and XORed with 0xA001 whenever the dropped bit was 1. An
            // empty block yields 0xFFFF.
            UInt16 crc = 0xFFFF;
            const UInt16 polinomial = 0xA001;
            UInt16 temp, quotient;
            int dataPos;

            for (dataPos = 0; dataPos < m_data.Length; ++dataPos)
            {
                crc = (UInt16)(m_data[dataPos] ^ crc);
                for (UInt16 i = 0; i < 8; ++i)
                {
                    temp = crc;
                    crc >>= 1;
                    quotient = (UInt16)(temp & 1);
                    if (quotient == 1)
                    {
                        crc ^= polinomial;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// Read the value og this changeable value from the eeprom array
        /// </summary>
        /// <param name="a_command"></param>
        /// <exception cref="Exception">Unknown DataType!</exception>
        internal void getData(CCommunicationCommand a_command)
        {
            int nAddr;
            // nAddr is the offset of the value inside m_data; the command must lie within this
            // block (see containsCommand) or indexing fails.
            nAddr = a_command.address - m_nAddress;
            switch (a_command.dataType)
            {
                case DataType.Byte:
                    int intValue;
                    // Integer types go through maskAndShiftIntForRead, so a bit field comes out as
                    // its own number, while the default mask of -1 with shift 0 leaves the value
                    // unchanged.
                    intValue = m_data[nAddr];
                    intValue = maskAndShiftIntForRead(a_command, intValue);
                    a_command.rwParameter.data = intValue.ToString();
                    break;
                case DataType.SByte:
                    int sbyteValue;
                    sbyteValue = (sbyte)m_data[nAddr];
                    sbyteValue = maskAndShiftIntForRead(a_command, sbyteValue);
                    a_command.rwParameter.data = sbyteValue.ToString();
                    break;
                case DataType.Int16Intel:
                    int int16IntelValue;
                    int16IntelValue = BitConverter.ToInt16(m_data, nAddr);
                    int16IntelValue = maskAndShiftIntForRead(a_command, int16IntelValue);
                    a_command.rwParameter.data = int16IntelValue.ToString();
                    break;
                case DataType.Int16Motorola:
                    int int16MotorolaValue;
                    // Motorola values are stored big-endian. The bytes are reversed in place so
                    // BitConverter can read them, then reversed back; without the second swap the
                    // image would stay altered and a later write or CRC would use the wrong bytes.
                    switchByteOrder(nAddr, a_command.byteLength);
                    int16MotorolaValue = BitConverter.ToInt16(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    int16MotorolaValue = maskAndShiftIntForRead(a_command, int16MotorolaValue);
                    a_command.rwParameter.data = int16MotorolaValue.ToString();
                    break;
                case DataType.Int32Intel:
                    int int32IntelValue;
                    int32IntelValue = BitConverter.ToInt32(m_data, nAddr);
                    int32IntelValue = maskAndShiftIntForRead(a_command, int32IntelValue);
                    a_command.rwParameter.data = int32IntelValue.ToString();
                    break;
                case DataType.Int32Motorola:
                    int int32MotorolaValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    int32MotorolaValue = BitConverter.ToInt32(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    int32MotorolaValue = maskAndShiftIntForRead(a_command, int32MotorolaValue);
                    a_command.rwParameter.data = int32MotorolaValue.ToString();
                    break;
                case DataType.UInt16Intel:
                    int uint16IntelValue;
                    uint16IntelValue = BitConverter.ToUInt16(m_data, nAddr);
                    uint16IntelValue = maskAndShiftIntForRead(a_command, uint16IntelValue);
                    a_command.rwParameter.data = uint16IntelValue.ToString();
                    break;
                case DataType.UInt16Motorola:
                    int uint16MotorolaValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    uint16MotorolaValue = BitConverter.ToUInt16(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    uint16MotorolaValue = maskAndShiftIntForRead(a_command, uint16MotorolaValue);
                    a_command.rwParameter.data = uint16MotorolaValue.ToString();
                    break;
                case DataType.UInt32Intel:
                    int uint32IntelValue;
                    // The unsigned value is kept in an int so it can be masked; bytes FF FF FF FF
                    // give -1 here and print as 4294967295 after the cast back to UInt32.
                    uint32IntelValue = (int)BitConverter.ToUInt32(m_data, nAddr);
                    uint32IntelValue = maskAndShiftIntForRead(a_command, uint32IntelValue);
                    a_command.rwParameter.data = ((UInt32)uint32IntelValue).ToString();
                    break;
                case DataType.UInt32Motorola:
                    int UInt32MotorolaValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    UInt32MotorolaValue = (int)BitConverter.ToUInt32(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    UInt32MotorolaValue = maskAndShiftIntForRead(a_command, UInt32MotorolaValue);
                    a_command.rwParameter.data = ((UInt32)UInt32MotorolaValue).ToString();
                    break;
                case DataType.Float32Intel:
                    // The "r" format produces text that parses back to the same float, so a read
                    // value written back unchanged keeps its bits.
                    a_command.rwParameter.data = BitConverter.ToSingle(m_data, nAddr).ToString("r");
                    break;
                case DataType.Float32Motorola:
                    float float32MotorolaValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    float32MotorolaValue = BitConverter.ToSingle(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    a_command.rwParameter.data = float32MotorolaValue.ToString("r");
                    break;
                case DataType.Float64Intel:
                    a_command.rwParameter.data = BitConverter.ToDouble(m_data, nAddr).ToString("r");
                    break;
                case DataType.Float64Motorola:
                    double float64MotorolaValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    float64MotorolaValue = BitConverter.ToDouble(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    a_command.rwParameter.data = float64MotorolaValue.ToString("r");
                    break;
                case DataType.Text:
                    string text;
                    text = Encoding.ASCII.GetString(m_data, nAddr, a_command.byteLength);
                    // Null padding added by setData is removed from both ends of the text.
                    a_command.rwParameter.data = text.Trim('\0');
                    break;
                case DataType.ByteArray:
                    StringBuilder sb;
                    sb = new StringBuilder(a_command.byteLength * 2);
                    // Each byte becomes two uppercase hex digits, high nibble first, so byte 0x3C
                    // gives "3C" and the text is byteLength * 2 characters long.
                    for (int i = 0; i < a_command.byteLength; i++)
                    {
                        byte b;
                        b = m_data[i + nAddr];
                        sb.Append(HEX_TABLE[b >> 4]);
                        sb.Append(HEX_TABLE[b & 0x0F]);
                    }
                    a_command.rwParameter.data = sb.ToString();
                    break;
                default:
                    throw new Exception("Unknown DataType:" + a_command.dataType);
            }
        }

        /// <summary>
        /// Exchanges array value at a_nAddr with the value at the end.
        /// </summary>
        /// <param name="a_nAddr"></param>
        /// <param name="a_nLength"></param>
        private void switchByteOrder(int a_nAddr, int a_nLength)
        {
            // Reverses a_nLength bytes in place starting at a_nAddr: for length 4, bytes 0 and 3
            // and then 1 and 2 are swapped; with an odd length the middle byte stays put and
            // length 1 changes nothing.
            for (int i = 0; i < a_nLength / 2; i++)
            {
                byte temp = m_data[a_nAddr + i];
                m_data[a_nAddr + i] = m_data[a_nAddr + a_nLength - i - 1];
                m_data[a_nAddr + a_nLength - i - 1] = temp;
            }
        }

        /// <summary>
        /// Set the value of this eeprom cell from the changeable value.
        /// </summary>
        /// <param name="a_command"></param>
        /// <exception cref="Exception">Unknown Datatype!</exception>
        internal void setData(CCommunicationCommand a_command)
        {
            int nAddr;
            // Setting is a read-modify-write on the image: the current value is read first so that
            // bits outside the command's mask are kept.
            nAddr = a_command.address - m_nAddress;

            switch (a_command.dataType)
            {
                case DataType.Byte:
                    int currentByteValue, newByteValue, maskedByteValue;
                    currentByteValue = m_data[nAddr];
                    // A comma is accepted as the decimal separator. Math.Round rounds halves to
                    // even, so "2.5" stores 2 and "3,5" stores 4.
                    newByteValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    maskedByteValue = maskAndShiftIntForWrite(a_command, currentByteValue, newByteValue);
                    // Only the low eight bits of the merged value are kept.
                    m_data[nAddr] = (byte)maskedByteValue;
                    break;
                case DataType.SByte:
                    int currentSByteValue, newSByteValue, maskedSByteValue;
                    currentSByteValue = (sbyte)m_data[nAddr];
                    newSByteValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    maskedSByteValue = maskAndShiftIntForWrite(a_command, currentSByteValue, newSByteValue);
                    m_data[nAddr] = (byte)maskedSByteValue;
                    break;
                case DataType.Int16Intel:
                    int int16IntelCurrentValue, int16IntelNewValue, int16IntelMaskedValue;
                    int16IntelCurrentValue = BitConverter.ToInt16(m_data, nAddr);
                    int16IntelNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    int16IntelMaskedValue = maskAndShiftIntForWrite(a_command, int16IntelCurrentValue, int16IntelNewValue);
                    byte[] int16IntelValueBytes = BitConverter.GetBytes((Int16)int16IntelMaskedValue);
                    int16IntelValueBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.Int16Motorola:
                    int int16MotorolaCurrentValue, int16MotorolaNewValue, int16MotorolaMaskedValue;
                    // The big-endian bytes are reversed to native order, the current value is read
                    // and the new bytes are written, then the range is reversed again so the image
                    // ends up big-endian.
                    switchByteOrder(nAddr, a_command.byteLength);
                    int16MotorolaCurrentValue = BitConverter.ToInt16(m_data, nAddr);
                    int16MotorolaNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    int16MotorolaMaskedValue = maskAndShiftIntForWrite(a_command, int16MotorolaCurrentValue, int16MotorolaNewValue);
                    byte[] int16MotorolaValueBytes = BitConverter.GetBytes((Int16)int16MotorolaMaskedValue);
                    int16MotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.UInt16Intel:
                    int uint16IntelCurrentValue, uint16IntelNewValue, uint16IntelMaskedValue;
                    uint16IntelCurrentValue = BitConverter.ToUInt16(m_data, nAddr);
                    uint16IntelNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    uint16IntelMaskedValue = maskAndShiftIntForWrite(a_command, uint16IntelCurrentValue, uint16IntelNewValue);
                    byte[] uint16IntelValueBytes = BitConverter.GetBytes((UInt16)uint16IntelMaskedValue);
                    uint16IntelValueBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.UInt16Motorola:
                    int uint16MotorolaCurrentValue, uint16MotorolaNewValue, uint16MotorolaMaskedValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    uint16MotorolaCurrentValue = BitConverter.ToUInt16(m_data, nAddr);
                    uint16MotorolaNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    uint16MotorolaMaskedValue = maskAndShiftIntForWrite(a_command, uint16MotorolaCurrentValue, uint16MotorolaNewValue);
                    byte[] uint16MotorolaValueBytes = BitConverter.GetBytes((UInt16)uint16MotorolaMaskedValue);
                    uint16MotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.Int32Intel:
                    int int32IntelCurrentValue, int32IntelNewValue, int32IntelMaskedValue;
                    int32IntelCurrentValue = BitConverter.ToInt32(m_data, nAddr);
                    int32IntelNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    int32IntelMaskedValue = maskAndShiftIntForWrite(a_command, int32IntelCurrentValue, int32IntelNewValue);
                    byte[] int32IntelValueBytes = BitConverter.GetBytes(int32IntelMaskedValue);
                    int32IntelValueBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.Int32Motorola:
                    int int32MotorolaCurrentValue, int32MotorolaNewValue, int32MotorolaMaskedValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    int32MotorolaCurrentValue = BitConverter.ToInt32(m_data, nAddr);
                    int32MotorolaNewValue = (int)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    int32MotorolaMaskedValue = maskAndShiftIntForWrite(a_command, int32MotorolaCurrentValue, int32MotorolaNewValue);
                    byte[] int32MotorolaValueBytes = BitConverter.GetBytes(int32MotorolaMaskedValue);
                    int32MotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.UInt32Intel:
                    int uint32IntelCurrentValue, uint32IntelNewValue, uint32IntelMaskedValue;
                    uint32IntelCurrentValue = (int)BitConverter.ToUInt32(m_data, nAddr);
                    // Going through long lets values above Int32.MaxValue wrap into the int bit
                    // pattern: 4294967295 becomes -1, which the UInt32 cast below writes as FF FF
                    // FF FF.
                    uint32IntelNewValue = (int)(long)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    uint32IntelMaskedValue = maskAndShiftIntForWrite(a_command, uint32IntelCurrentValue, uint32IntelNewValue);
                    byte[] UInt32IntelValueBytes = BitConverter.GetBytes((UInt32)uint32IntelMaskedValue);
                    UInt32IntelValueBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.UInt32Motorola:
                    int uint32MotorolaCurrentValue, uint32MotorolaNewValue, uint32MotorolaMaskedValue;
                    switchByteOrder(nAddr, a_command.byteLength);
                    uint32MotorolaCurrentValue = (int)BitConverter.ToUInt32(m_data, nAddr);
                    uint32MotorolaNewValue = (int)(long)Math.Round(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    uint32MotorolaMaskedValue = maskAndShiftIntForWrite(a_command, uint32MotorolaCurrentValue, uint32MotorolaNewValue);
                    byte[] UInt32MotorolaValueBytes = BitConverter.GetBytes((UInt32)uint32MotorolaMaskedValue);
                    UInt32MotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.Float32Intel:
                    // Float values are not masked; the parsed value replaces all bytes of the
                    // field.
                    byte[] floatValueIntelBytes = BitConverter.GetBytes(float.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    floatValueIntelBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.Float64Intel:
                    byte[] doubleIntelValueBytes = BitConverter.GetBytes(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    doubleIntelValueBytes.CopyTo(m_data, nAddr);
                    break;
                case DataType.Float32Motorola:
                    byte[] floatMotorolaValueBytes = BitConverter.GetBytes(float.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    // The native little-endian bytes are written first and then reversed in place
                    // to get the Motorola order.
                    floatMotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.Float64Motorola:
                    byte[] doubleMotorolaValueBytes = BitConverter.GetBytes(double.Parse(a_command.rwParameter.data.Replace(",", "."), CultureInfo.InvariantCulture));
                    doubleMotorolaValueBytes.CopyTo(m_data, nAddr);
                    switchByteOrder(nAddr, a_command.byteLength);
                    break;
                case DataType.Text:
                    byte[] ascciBytes = Encoding.ASCII.GetBytes(a_command.rwParameter.data);
                    // The text is cut or zero-padded to exactly byteLength bytes, so "AB" in a
                    // 4-byte field stores 'A', 'B', 0, 0.
                    for (int i = 0; i < a_command.byteLength; i++)
                    {
                        if (i >= ascciBytes.Length)
                        {
                            m_data[nAddr + i] = 0;
                        }
                        else
                        {
                            m_data[nAddr + i] = ascciBytes[i];
                        }                        
                    }
                    break;
                case DataType.ByteArray:
                    for (int i = 0; i < (int)a_command.byteLength; i++)
                    {
                        // The parameter must hold at least byteLength * 2 hex digits, two per
                        // byte; a shorter or non-hex string throws in Substring or Convert.ToByte
                        // after the bytes before it were already stored.
                        m_data[nAddr + i] = Convert.ToByte(a_command.rwParameter.data.Substring(i * 2, 2), 16);
                    }
                    break;
                default:
                    throw new Exception("Unknown DataType:" + a_command.dataType);
            }
        }

        /// <summary>
        /// Fills complete eeprom array with 0.
        /// </summary>
        internal void fillWithZero()
        {
            // Only the image is cleared; the EEPROM changes only when writeBlock runs.
            Array.Clear(m_data,0,m_data.Length);
        }

        /// <summary>
        /// Start address of this eeprom block.
        /// </summary>
        internal int address
        {
            get { return m_nAddress; }
        }

        /// <summary>
        /// Eeprom address of two bytes big CRC value
        /// </summary>
        internal int crcAddress
        {
            get { return m_nCRCAddress; }
        }

        /// <summary>
        /// Wether the memory is in large-eeprom of the memory pen.
        /// </summary>
        internal bool isInLargeEEProm
        {
            get { return m_bInLargeEEProm; }
        }

        /// <summary>
        /// Lookup for the hex digits used by the ByteArray format in getData.
        /// </summary>
        private static readonly char[] HEX_TABLE = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Does a bit and of this value with the mask, then shift it right.
        /// </summary>
        /// <param name="a_command"></param>
        /// <param name="a_nValue"></param>
        /// <returns></returns>
        private int maskAndShiftIntForRead(CCommunicationCommand a_command, int a_nValue)
        {
            // With the bit-number form, shift 3 means mask 8, so 0x0A (1010) becomes 8 and then 1.
            // A hex mask comes with shift 0, so its bits keep their positions.
            a_nValue &= a_command.mask;
            a_nValue >>= a_command.shift;
            return a_nValue;
        }

        /// <summary>
        /// Shift left and does a bit and of the value with the mask
        /// for the value to write.
        /// </summary>
        /// <param name="a_command"></param>
        /// <param name="a_nCurrentValue"></param>
        /// <param name="a_nNewValue"></param>
        /// <returns></returns>
        private int maskAndShiftIntForWrite(CCommunicationCommand a_command, int a_nCurrentValue, int a_nNewValue)
        {
            // The new value is moved into the field and cut to the mask, the field's bits are
            // cleared in the current value, and both are merged. With shift 3 and mask 8, current
            // 0xF0 and new 1 give 0xF8; new 0 gives 0xF0. A mask of -1 makes the new value replace
            // everything.
            a_nNewValue <<= a_command.shift;
            a_nNewValue &= a_command.mask;
            a_nCurrentValue &= ~a_command.mask;
            return a_nCurrentValue | a_nNewValue;
        }

        /// <summary>
        /// Check if this parameter is implemented as masked command and 
        /// other parameters uses the same eeprom address.
        /// </summary>
        /// <param name="a_commands">commands to check against the bits of this block</param>
        internal bool isPartelyUsedByCommands(IList<CCommunicationCommand> a_commands)
        {
            // One flag per bit of the block's data, indexed as byte offset * 8 + bit number.
            bool[] bitsUsed = new bool[m_data.Length * 8]; // one bit for each bit in memory
            bool bNoBitFound=false;
            int nIdx;
            for (nIdx = 0; nIdx < bitsUsed.Length; nIdx++)
            {
                bitsUsed[nIdx] = false;
            }
        
            foreach(CCommunicationCommand command in a_commands) {
                // Commands of other blocks or EEPROMs are skipped, but a command that overlaps the
                // block end throws from containsCommand.
                int addr = command.address - m_nAddress;
                if (!containsCommand(command))
                {
                    continue;
                }

                // Masked integers mark only their mask bits, counted from bit 0 of the value at
                // the command's offset; all other commands mark every bit of their bytes.
                if (command.isMaskedType && command.mask!=-1)
                {
                    for (int i = 0; i < command.byteLength*8; i++)
                    {
                        if ((command.mask & (1 << i)) != 0)
                        {
                            bNoBitFound = true;
                            bitsUsed[addr * 8 + i] = true;
                        }
                    }
                } else {
                    for (int i = 0; i < command.byteLength * 8; i ++)
                    {
                        bNoBitFound = true;
                        bitsUsed[addr * 8 + i] = true;
                    }
                }             
            }
            // The flag is true once any bit has been marked, so a block that no command touches
            // returns false.
            if( !bNoBitFound )
            {
                return false;
            }
            // True means some bit of the block is covered by no command. For a one-byte block with
            // a single command of mask 0x01, bit 0 is marked and bits 1 to 7 are not, so the
            // result is true.
            for (nIdx = 0; nIdx < bitsUsed.Length; nIdx++)
            {
                if (!bitsUsed[nIdx])
                {
                    return true;
                }
            }
            return false;
        }
    }
}
