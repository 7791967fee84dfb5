namespace IXRIRIO.FLoad2BaseLib
{
    public static class CCrc16
    {
        private const ushort CRC16_POLYNOM = 0xA001;  // Polynomial = 0xA001
        private const ushort CRC16_STARTWERT = 0xFFFF;// Starting value = 0xFFFF

        /// <summary>
        /// Reflected CRC-16 with polynomial 0xA001 and start value 0xFFFF, no final XOR; an empty
        /// array returns 0xFFFF.
        /// </summary>
        public static ushort calculate(byte[] a_nDataBytes)
        {
            uint nCrc16 = CRC16_STARTWERT;

            foreach (byte item in a_nDataBytes)
            {
                nCrc16 = nCrc16 ^ item;           // CRC-Wert und Zeichen mit Exclusiv-Oder verknüppen

                // Shifting right tests the low bit first, which matches the reflected polynomial.
                for (int j = 0; j < 8; j++)
                   nCrc16 = ((nCrc16 & 1) == 1) ?   // Bit im Accu ganz rechts gesetzt ?
                       ((nCrc16 >> 1) ^ CRC16_POLYNOM) : // Accu: 1 Bit rechts schieben, mit CRC-Polynom verknüpfen.
                       (nCrc16 >> 1);                    // Accu: einfach 1 Bit rechts schieben
            }
            // The value never exceeds 16 bits, so the cast loses nothing.
            return (ushort)nCrc16;
        }

    }
}
