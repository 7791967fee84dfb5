/*
 * Gives short waits finer timing: the constructor raises the system timer resolution to the device
 * minimum and Dispose lowers it again, so each instance must be disposed. sleepUs lets a one-shot
 * multimedia timer cover most of the wait, then spins on a performance counter for the rest.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSP
{
    class CSleep: IDisposable
    {
        static uint TIME_ONESHOT = 0; // program timer for single event
        static uint TIME_CALLBACK_EVENT_SET = 0x0010; // event is set instead of callback

        [DllImport("winmm.dll")]
        static extern uint timeGetDevCaps(out TIMECAPS ptc, uint cbtc);

        [DllImport("winmm.dll")]
        static extern uint timeBeginPeriod(uint uPeriod);

        [DllImport("winmm.dll")]
        static extern uint timeEndPeriod(uint uPeriod);

        // use this one for profiling, because we just need a value that's as accurate as possible, not a specific time
        [DllImport("winmm.dll")]
        static extern uint timeGetTime();

        [DllImport("winmm.dll")]
        static extern uint timeSetEvent(uint uDelay, uint uResolution,
                SafeHandle lpHandle, IntPtr dwUser, uint fuEvent);

        [DllImport("winmm.dll")]
        static extern uint timeKillEvent(uint uTimerID);

        // Define the TIMECAPS structure
        struct TIMECAPS
        {
            public uint wPeriodMin;
            public uint wPeriodMax;
        };

        public CSleep()
        {
            TIMECAPS tc = new TIMECAPS();
            timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));
            timeBeginPeriod((uint)tc.wPeriodMin);
        }

        public void sleep(int a_nMs)
        {
            // Milliseconds are widened to long before scaling, so large values do not overflow
            // int.
            sleepUs(a_nMs * 1000L);
        }

        public void sleepUs(long a_nUs)
        {
            CPerformanceCounter perf = new CPerformanceCounter();
            perf.start();

            AutoResetEvent resetWaitEvent = new AutoResetEvent(false);
            TIMECAPS tc = new TIMECAPS();
            timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));
            uint nMs = (uint)(a_nUs / 1000L);

            uint timerId = 0;
            // For 5500 µs with a 1 ms minimum period, nMs is 5 and the timer fires after 4 ms,
            // leaving the rest to the spin. For 800 µs, nMs is 0, so no timer is set and the whole
            // wait spins.
            if (nMs > tc.wPeriodMin)
            {
                // The flags make the timer fire once and signal resetWaitEvent instead of calling
                // back.
                timerId = timeSetEvent(nMs - tc.wPeriodMin, tc.wPeriodMin, resetWaitEvent.SafeWaitHandle, IntPtr.Zero, TIME_ONESHOT | TIME_CALLBACK_EVENT_SET);
                resetWaitEvent.WaitOne();
                timeKillEvent(timerId);
            }

            // Busy-waits on a CPU core until perf reports at least a_nUs.
            while (true)
            { 
                if (perf.endus() >= a_nUs)
                    break;
            }
        }

        public void Dispose()
        {
            TIMECAPS tc = new TIMECAPS();
            timeGetDevCaps(out tc, (uint)Marshal.SizeOf(tc));
            timeEndPeriod((uint)tc.wPeriodMin);
        }
    }
}
