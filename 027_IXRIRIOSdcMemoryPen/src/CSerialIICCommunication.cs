/*
 * Drives a two-wire clock and data protocol with start, stop and per-byte acknowledge through the
 * control lines of a serial port. setSCL and setSDA call EscapeCommFunction, and getSDA reads a
 * modem-status bit. openConnection opens and configures the port, then times 100 line toggles to
 * choose the delays that setSCL and getModemStatBit wait for. Bytes go out most significant bit
 * first and are followed by an acknowledge read. Received bytes are acknowledged, except the last,
 * which gets a not-acknowledge.
 */
using System;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryPen
{
    class CSerialIICCommunication : IIICCommunication
    {
        public CBaseLanguageResourceManager rm { get; set; }
        /// <summary>
        /// This is IntPtr.Zero whenever no port is open; closeConnection only closes a non-zero
        /// handle.
        /// </summary>
        private IntPtr m_hDevice;
        private long sclHighWaitTime { get; set; }
        private long sclLowWaitTime{ get; set; }
        private long receiveWaitTime { get; set; }

        public void openConnection(string a_strConnection)
        {
            // For "COM12" the number is 12. byte.Parse throws for a suffix that isn't a number
            // from 0 to 255.
            byte comNumber = byte.Parse(a_strConnection.Substring(3));
            
            string name = "COM" + comNumber.ToString() + ":";
            const uint GENERIC_READ = 0x80000000;
            const uint GENERIC_WRITE = 0x40000000;
            const uint NOSHAREMODE = 0;
            const uint OPEN_EXISTING = 3;

            m_hDevice = CSerialPInvoke.CreateFile(name, GENERIC_READ | GENERIC_WRITE, NOSHAREMODE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);

            // Windows accepts a plain "COMn:" name only for ports 1 to 9, so ports from 10 up are
            // retried with the \\.\COMn device path.
            if ((comNumber >= 10) && (m_hDevice.ToInt32() == -1))
            {
                name = @"\\.\COM" + comNumber.ToString();
                m_hDevice = CSerialPInvoke.CreateFile(name, GENERIC_READ | GENERIC_WRITE, NOSHAREMODE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);    
            }
            // This is CreateFile's invalid-handle result. The field is reset to Zero so
            // closeConnection won't close it.
            if (m_hDevice.ToInt32() == -1)
            {
                m_hDevice = IntPtr.Zero;
                throw new System.Exception(rm.getString("strUnableToOpenConnection"));
            }

            CSerialPInvoke.PurgeComm(m_hDevice, 15);
            CSerialPInvoke.DCB dCB;
            CSerialPInvoke.GetCommState(m_hDevice, out dCB);

            // The port is set to 9600 baud and 8 data bits; the DCB fields below keep the values
            // given here.
            dCB.BaudRate = 9600;
            dCB.fPackedData = 4113;
            dCB.wReserved = 0;
            dCB.XonLim = 0;
            dCB.XoffLim = 0;
            dCB.ByteSize = 8;

            dCB.Parity = 0;
            dCB.StopBits = 0;

            dCB.XonChar = 0;
            dCB.XoffChar = 0;
            dCB.ErrorChar = 0;
            dCB.EofChar = 0;
            dCB.EvtChar = 0;

            dCB.wReserved1 = 0;

            if (!CSerialPInvoke.SetCommState(m_hDevice, ref dCB))
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw new System.Exception(rm.getString("strUnableToOpenConnection"));
            }

            sclHighWaitTime = 0;
            sclLowWaitTime = 0;
            receiveWaitTime = 0;
            
            // Times 100 rounds of raising both lines. Under 10000 µs, meaning fast line writes,
            // gets 50 µs after SCL rises and 10 µs after it falls. Otherwise clock delays are
            // dropped and each SDA read waits 1000 µs instead.
            var counter = new CPerformanceCounter();
            counter.start();
            for (int i = 0; i < 100; i++)
            {
                setSCL(true);

                setSDA(true);
            }

            long time = counter.endus();

            if (time < 10000)
            {
                sclHighWaitTime = 50;
                sclLowWaitTime = 10;
                receiveWaitTime = 0;
            }
            else
            {
                sclHighWaitTime = 0;
                sclLowWaitTime = 0;
                receiveWaitTime = 1000;
            }
        }

        public void closeConnection()
        {
            if (m_hDevice != System.IntPtr.Zero)
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = System.IntPtr.Zero;
            }

        }

        /// <summary>
        /// SDA is released and read back first; a low line means no device answers. SDA then falls
        /// while SCL is high, which marks the start, and SCL goes low for the first bit.
        /// </summary>
        public void sendStart()
        {
            setSDA(true);
            bool readSDA = getSDA();

            if (!readSDA)
            {
                throw new System.Exception(rm.getString("strNoAnswerFromMempen"));
            }

            setSCL(true);

            setSDA(false);
            setSCL(false);
        }

        private bool getModemStatBit(uint a_nMask)
        {
            waitUS(receiveWaitTime);
            uint retVal;
            CSerialPInvoke.GetCommModemStatus(m_hDevice, out retVal);
            return ((a_nMask & retVal) != 0);
        }

        /// <summary>
        /// readACK returns the SDA level, which is low when the device acknowledges, so this
        /// returns true on acknowledge.
        /// </summary>
        public bool sendByte(byte a_nValue)
        {
            for (int i = 7; i >= 0; i--)
            {
                int mask = 1 << i;
                sendBit((a_nValue & mask) != 0);
            }
            bool retVal = !readACK();
            return retVal;
        }

        private byte receiveByte() 
        {
            int nValue = 0;

            for (int i = 7; i >= 0; i--)
            {
                if (receiveBit())
                {
                    nValue |= 1 << i;
                }
            }

            return (byte)nValue;
        }

        /// <summary>
        /// Checks every 16th byte (i = 0, 16, 32, …) that the device still answers. The progress
        /// delegate gets the index of the byte just read, and an abort returns null instead of a
        /// partial array.
        /// </summary>
        public byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate)
        {
            byte[] retVal = new byte[a_nLength];
            for (int i = 0; i < a_nLength; i++)
            {
                retVal[i] = receiveByte();

                if ((i & 15) == 0)
                {
                    if (!isDeviceConnected)
                    {
                        throw new System.Exception(rm.getString("strNoAnswerFromMempen"));
                    }
                }

                if (i != a_nLength - 1)
                {
                    sendACK();
                }
                else
                {
                    sendNACK();
                }

                bool bAbort;
                a_progressDelegate(i, out bAbort);
                if (bAbort)
                {
                    return null;
                }
            }
            return retVal;
        }

        private void sendBit(bool a_bSet)
        {
            setSDA(a_bSet);
            doClock();
        }

        /// <summary>
        /// SDA is sampled while SCL is high, then the clock goes low for the next bit.
        /// </summary>
        private bool receiveBit()
        {
            setSCL(true);
            bool retVal = getSDA();
            setSCL(false);

            return retVal;
        }

        /// <summary>
        /// SDA is released again after the acknowledge clock so the device can drive the next bit.
        /// </summary>
        private void sendACK()
        {
            setSDA(false);
            doClock();
            setSDA(true);
        }

        private void sendNACK()
        {
            setSDA(true);
            doClock();
        }

        /// <summary>
        /// SDA is released high so the device can pull it low during the clock pulse.
        /// </summary>
        private bool readACK()
        {
            setSDA(true);
            return receiveBit();
        }

        private void doClock()
        {
            setSCL(true);
            setSCL(false);
        }

        private void setSCL(bool a_bSet)
        {
            if (a_bSet)
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 5);
                waitUS(sclHighWaitTime);
            }
            else
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 6);
                waitUS(sclLowWaitTime);
            }
        }


        /// <summary>
        /// Busy-waits on the performance counter; zero returns at once, so the unused delays cost
        /// nothing.
        /// </summary>
        private void waitUS(long a_nWaitTime)
        {
            if (a_nWaitTime == 0)
            {
                return;
            }

            var counter = new CPerformanceCounter();
            counter.start();
            do
            {
            } while (counter.endus() < a_nWaitTime);
        }

        private void setSDA(bool a_bSet)
        {
            if (a_bSet)
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 3);
            }
            else
            {
                CSerialPInvoke.EscapeCommFunction(m_hDevice, 4);
            }
        }

        private bool getSDA()
        {
            bool retVal = getModemStatBit(16);
            return retVal;
        }

        /// <summary>
        /// SDA rises while SCL is high, which marks the stop; the bus is left with both lines high.
        /// </summary>
        public void sendStop()
        {
            setSDA(false);
            setSCL(false);
            setSCL(true);
            setSDA(true);
        }

        /// <summary>
        /// Throws when the acknowledge bit reads high, that is, when the device did not
        /// acknowledge.
        /// </summary>
        private void checkAck()
        {
            bool bAck = readACK();
            if (bAck)
            {
                throw new System.Exception(rm.getString("strNoAnswerFromMempen"));
            }
        }

        /// <summary>
        /// This drives SDA high as a side effect and reports whether the line reads high.
        /// </summary>
        public bool isDeviceConnected
        {
            get 
            {
                setSDA(true);
                return getSDA();
            }
        }
    }
}
