/*
 * Measures elapsed time with the Windows high-resolution performance counter through Kernel32
 * calls. The constructor reads the tick rate once; Start and Stop each record a tick count, and
 * Duration divides their difference by the rate. A caller must call Start and then Stop before
 * reading Duration. The overload of Stop also appends a labelled timing entry to a text file in
 * the application's startup folder.
 */
using System;
using System.Runtime.InteropServices;

namespace Cleaner.Framework
{
    public class HiPerfTimer
    {
        #region dllImports
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
            out long lpFrequency);
        #endregion

        /// <summary>
        /// Raw counter values in ticks; they stay 0 until Start and Stop are called.
        /// </summary>
        private long startTime, stopTime;
        private long freq;

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // Throws Win32Exception when the tick rate cannot be read, so an instance never exists
            // with a zero rate.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new System.ComponentModel.Win32Exception();
            }
        }

        // Start the timer
        public void Start()
        {
            // lets do the waiting threads there work
            System.Threading.Thread.Sleep(0);

            // Sampled after the yield above, so the start tick count excludes that wait.
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        // Write some output
        public void Stop(string fileName, string note)
        {
            QueryPerformanceCounter(out stopTime);
            // Writes to "<startup folder>\<fileName>.txt", appending so that earlier entries are
            // kept; Duration is read after stopTime is set.
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + @"\" + fileName + ".txt", "Event: " + note + System.Environment.NewLine + "Total Time: " + this.Duration + System.Environment.NewLine + "Date: " + DateTime.Now.ToString() + System.Environment.NewLine + "-----------" + System.Environment.NewLine);
        }

        // Returns the duration of the timer (in seconds)
        public double Duration
        {
            get
            {
                // Ticks divided by ticks per second: 3,000,000 ticks at a rate of 10,000,000 gives
                // 0.3 seconds.
                return (double)(stopTime - startTime) / freq;
            }
        }
    }
}
