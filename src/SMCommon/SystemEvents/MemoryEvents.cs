/*
 * Watches available physical memory through WMI and reports to one registered callback when it
 * drops to 15% of total visible memory or below. GetTotalMemory reads the total once from
 * Win32_OperatingSystem, and NotifyMemoryChanges derives the threshold from it.
 * NotifyMemoryChanges then loops forever: wait for a matching performance-counter modification
 * event, record the available kilobytes, raise the callback with a MemoryEventArgs, sleep an hour.
 * The call blocks for good, so it needs its own thread. The callback, total, threshold and last
 * reading sit in static fields shared by every caller.
 */
using System;
using System.Management;
using System.Threading;
using System.Windows;
using talnenia.Common;

namespace SMCommon.SystemEvents
{
    // custom event args
    public class MemoryEventArgs : EventArgs
    {
        ulong totalMemory, freePhysicalMemory;
        public MemoryEventArgs()
        {
        }
        public ulong TotalMemory
        {
            get { return totalMemory; }
            set { totalMemory = value; }
        }

        public ulong FreePhysicalMemory
        {
            get { return freePhysicalMemory; }
            set { freePhysicalMemory = value; }
        }
    }
    
    //  wrapping class with the event
    public class MemoryEvents
    {

        // event based 
        private static SystemEventHandler callbackEvent;
        /// <summary>
        /// All three are kilobytes, matching TotalVisibleMemorySize and AvailableKBytes.
        /// </summary>
        private static ulong TotalMemoryKB;
        private static ulong FreeMemoryThresholdKB;
        private static ulong FreePhysicalMemoryKB;
        public MemoryEvents()
        {
        }

        private static ulong GetTotalMemory()
        {
            // Stays 0 if the query yields no row or throws; the threshold is then 0, so only an
            // AvailableKBytes reading of 0 would trigger the event.
            ulong totalMemory = 0;
            ManagementObjectSearcher winQuery = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_OperatingSystem"));
            try
            {
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = winQuery.Get().GetEnumerator())
                {
                    // With several rows, the last row's value wins.
                    while (enumerator.MoveNext())
                    {
                        ManagementObject item = (ManagementObject)enumerator.Current;
                        totalMemory = (ulong)item["TotalVisibleMemorySize"];//in KB
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log("GetTotalMemory error", ex);
            }

            return totalMemory;
        }

        // event-based method..
        public static void NotifyMemoryChanges(SystemEventHandler callback)
        {
            callbackEvent = callback;

            //Get total Memory and calculate 15% threshold for alert
            TotalMemoryKB = GetTotalMemory();
            // Example: 16,777,216 KB × 0.15 = 2,516,582.4, which Convert.ToUInt64 rounds to
            // 2,516,582 KB.
            FreeMemoryThresholdKB = System.Convert.ToUInt64(TotalMemoryKB * .15);

            // WQL event watcher with Event arguments
            WqlEventQuery q = new WqlEventQuery("__InstanceModificationEvent",
            new TimeSpan(0, 0, 1),
            string.Format("TargetInstance ISA 'Win32_PerfFormattedData_PerfOS_Memory' AND TargetInstance.AvailableKBytes <= {0}", FreeMemoryThresholdKB));
            
            while (true)
            {
                ManagementEventWatcher w = new ManagementEventWatcher();
                w.Query = q;
                var ramAtop = w.WaitForNextEvent();
                w.Stop();

                //save free memory
                FreePhysicalMemoryKB = System.Convert.ToUInt64(((ManagementBaseObject)ramAtop["TargetInstance"])["AvailableKBytes"]);

                if (callbackEvent != null)
                {
                    MemoryEventArgs args = new MemoryEventArgs();
                    args.TotalMemory = TotalMemoryKB;
                    args.FreePhysicalMemory = FreePhysicalMemoryKB;

                    callbackEvent(null, args);
                }
                
                // Sleeps an hour between waits, so the callback runs at most once per hour
                // whatever memory does meanwhile.
                Thread.Sleep(3600000);   
            }
        }
    }
}
