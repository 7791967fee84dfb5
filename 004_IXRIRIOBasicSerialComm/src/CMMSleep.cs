using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// Short sleeps with the multimedia timer set to 1 ms resolution (winmm, Windows only) while
    /// the object lives.
    /// </summary>
    public class CMMSleep : IDisposable
    {
        [DllImport("winmm.dll")]
        static extern uint timeBeginPeriod(uint uPeriod);

        [DllImport("winmm.dll")]
        static extern uint timeEndPeriod(uint uPeriod);

        public CMMSleep()
        {
            timeBeginPeriod(1);
        }

        public void sleep(int a_nMs)
        {
            if (a_nMs > 0)
            {
                Thread.Sleep(a_nMs);
            }
        }

        public void Dispose()
        {
            timeEndPeriod(1);
        }
    }
}
