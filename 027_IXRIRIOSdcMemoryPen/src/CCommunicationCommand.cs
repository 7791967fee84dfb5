namespace IXRIRIO.SdcMemoryPen
{
    using BaseInterfacesAndTypes;
    using System;

    /// <summary>
    /// This class wraps one SdcCommand for use by the CMemoryPen class.
    /// </summary>
    internal class CCommunicationCommand
    {
        /// <summary>
        /// Parameter whose id is parsed here; getData writes the value read into its data field and
        /// setData takes the value to write from it.
        /// </summary>
        public CReadWriteParameter rwParameter { get; private set; }

        /// <summary>
        /// Create a class for one SDC-Command and parse the SDC parameter.
        /// </summary>
        /// <param name="a_rwParameter">parameter for SdcCommands</param>
        /// <param name="a_bDefaultEEpromIsLarge">default eprom type to use for this parameter unless "s" or "l" flag is contained in SDC string.</param>
        public CCommunicationCommand(CReadWriteParameter a_rwParameter, bool a_bDefaultEEpromIsLarge)
        {
            rwParameter = a_rwParameter;
            // Encoding of id:
            // <SmallEEprom>[<LargEEprom>] <Address> [; <Datatype> [: <MaskOrLength>]]
            // Andress: absolute address in the eeprom, numeric
            // Datatype: Datatype as integer as specified in "public enum DataType"
            // MaskOrLength: binary mask to mask after this command or integer bit number to shift after read operation. Integer bit number to shift left before write operation or text or ByteArray length
            // optional flag "s" to signal rw-operation from small eeprom
            // optional flag "l" to signal rw-operation from large eeprom. Flag is only valid at the beginning of the string.
            string id;
            string strAndress, strDataType = "1", strMask = "";

            id = a_rwParameter.id;
            // The default applies unless the id carries its own flag. Only the first character is
            // tested against "s" and then against "l", so an id like "sl5" ends up in the large
            // eeprom.
            largeEeprom = a_bDefaultEEpromIsLarge;

            id = id.Trim();
            if (id.StartsWith("s"))
            {
                largeEeprom = false;
                id = id.Substring(1);
            }
            if (id.StartsWith("l"))
            {
                largeEeprom = true;
                id = id.Substring(1);
            }
            // Whichever of ';' or ':' comes first decides the layout. A ':' without a ';' before
            // it means the data type keeps its default of "1" and only a mask or shift is given.
            int firstSeperator = id.IndexOfAny(new char[] { ';', ':' });
            if (firstSeperator < 0)
            {
                // no further parameters
                strAndress = id.Trim();
            }
            else if (id[firstSeperator] == ';')
            {
                // Looks for the first ':' in the whole id, which after a ';' lies behind it, so
                // the data type is the text between the two separators.
                int secondSeperator = id.IndexOf(':');
                if (secondSeperator < 0)
                {
                    strAndress = id.Substring(0, firstSeperator).Trim();
                    strDataType = id.Substring(firstSeperator + 1).Trim();
                }
                else
                {
                    strAndress = id.Substring(0, firstSeperator).Trim();
                    strDataType = id.Substring(firstSeperator + 1, secondSeperator - firstSeperator - 1).Trim();
                    strMask = id.Substring(secondSeperator + 1).Trim();
                }
            }
            else
            {
                strAndress = id.Substring(0, firstSeperator).Trim();
                strMask = id.Substring(firstSeperator + 1).Trim();
            }

            // int.Parse throws FormatException on an empty or non-numeric address, so a malformed
            // id fails while the command is being built.
            address = int.Parse(strAndress);

            // Any integer is accepted by the cast; values outside the enum are rejected by the
            // default branch of the switch below.
            dataType = (DataType)int.Parse(strDataType);
            // A hex mask such as "0x0F" is applied as is with no shift, so a read of 0xA5 gives
            // 0x05.
            if (strMask.StartsWith("0x"))
            {
                mask = Convert.ToInt32(strMask.Substring(2), 16);
                shift = 0;
            } else if (strMask != "")
            {
                // For Text and ByteArray the number after ':' is a byte length, not a shift. The
                // mask stays 0 here, which is harmless because these types never go through the
                // mask helpers.
                if (dataType == DataType.ByteArray || dataType == DataType.Text)
                {
                    byteLength = int.Parse(strMask);
                } else
                {
                    // A plain number selects one bit. For example "3" gives shift 3 and mask 0x08,
                    // so a read returns 0 or 1 and a write of 1 sets only that bit.
                    shift = int.Parse(strMask);
                    mask = 1 << shift;
                }
            } else
            {
                // With no mask given, -1 keeps every bit and the shift stays 0, so reads and
                // writes pass the whole value through.
                mask = -1;
            }

            // Fixed-size types override any length given after ':'. Only Text and ByteArray rely
            // on the parsed length.
            switch (dataType)
            {
                case DataType.Byte:
                case DataType.SByte:
                    byteLength = 1;
                    break;
                case DataType.Int16Intel:
                case DataType.Int16Motorola:
                case DataType.UInt16Intel:
                case DataType.UInt16Motorola:
                    byteLength = 2;
                    break;
                case DataType.Int32Intel:
                case DataType.Float32Intel:
                case DataType.Int32Motorola:
                case DataType.Float32Motorola:
                case DataType.UInt32Intel:
                case DataType.UInt32Motorola:
                    byteLength = 4;
                    break;
                case DataType.Float64Intel:
                case DataType.Float64Motorola:
                    byteLength = 8;
                    break;
                case DataType.Text:
                case DataType.ByteArray:
                    // Text and ByteArray have no natural size, so a missing or non-positive length
                    // is rejected here rather than producing an empty field later.
                    if (byteLength <= 0)
                    {
                        throw new Exception("Missing valid length for Datatype:" + dataType.ToString());
                    }
                    break;
                default:
                    throw new Exception("Unknown Datatype!");
            }
        }

        /// <summary>
        /// Wether the command supports the mask property: 1 byte or bigger integers without scaling.
        /// </summary>
        public bool isMaskedType
        {
            // Float, Text and ByteArray are stored as whole values and never go through the mask
            // and shift helpers.
            get {
                switch (dataType)
                {
                    case DataType.Byte:
                    case DataType.Int16Intel:
                    case DataType.Int32Intel:
                    case DataType.Int16Motorola:
                    case DataType.Int32Motorola:
                    case DataType.UInt16Intel:
                    case DataType.UInt32Intel:
                    case DataType.UInt16Motorola:
                    case DataType.UInt32Motorola:
                    case DataType.SByte:
                        return true;
                    case DataType.Float32Intel:
                    case DataType.Float64Intel:
                    case DataType.Float32Motorola:
                    case DataType.Float64Motorola:
                    case DataType.Text:
                    case DataType.ByteArray:
                        return false;
                    default:
                        throw new Exception("Unknown Datatype!");
                }
            }
        }

        /// <summary>
        /// Eeprom address of this changeable value.
        /// </summary>
        public int address { get; private set; }

        /// <summary>
        /// Length of the value in the eeprom.
        /// </summary>
        public int byteLength { get; private set; }

        /// <summary>
        /// Datatype of the value in the eeprom.
        /// </summary>
        public DataType dataType { get; private set; }

        /// <summary>
        /// Binary mask to mask read values.
        /// </summary>
        public int mask { get; private set; }

        /// <summary>
        /// Bit count to shift right after masking on read and left before masking on write. It is 0
        /// for hex masks and for unmasked values.
        /// </summary>
        public int shift { get; private set; }
     
        /// <summary>
        /// Chooses which of the two eeproms of the memory pen the value belongs to. A block only
        /// accepts commands for the same eeprom.
        /// </summary>
        public bool largeEeprom { get; private set; }
    }
}
