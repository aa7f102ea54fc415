/*
 * Watches free space on drive C: through WMI and reports to one registered callback when it falls
 * below 12% of the drive's total size. NotifyDiskChanges never returns. It reads the drive size
 * once and builds a WQL modification-event query with that threshold. It then loops: block for an
 * event, raise the callback with a DiskEventArgs, sleep an hour, wait again. It therefore has to
 * run on its own thread. The callback is kept in a static field, so a later call replaces it for
 * every running loop.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows;
using talnenia.Common;

namespace SMCommon.SystemEvents
{
    // custom event args
    public class DiskEventArgs : EventArgs
    {
        ulong systemDiskSize, systemDiskFreeSpace;
        public DiskEventArgs()
        {           
        }
        public ulong SystemDiskSize
        {
            get { return systemDiskSize; }
            set { systemDiskSize = value; }
        }

        public ulong SystemDiskFreeSpace
        {
            get { return systemDiskFreeSpace; }
            set { systemDiskFreeSpace = value; }
        }

    }

    //  wrapping class with the event
    public class DiskEvents
    {

        // event based
        private static SystemEventHandler callbackEvent;

        public DiskEvents()
        {
        }

        public static void NotifyDiskChanges(SystemEventHandler callback)
        {
            // Stays 0 if no drive is named C:\; the threshold is then 0 and FreeSpace < 0 can
            // never hold, so the wait below never returns.
            long DiskSize = 0;
            // Holds bytes, not gigabytes: a 500,000,000,000-byte drive gives 500,000,000,000 ×
            // 0.12 = 60,000,000,000.
            ulong DiskfreeSpaceGB = 0;

            callbackEvent = callback;

            //Get total disk size
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
               
                if (drive.Name == "C:\\")
                {
                    DiskSize = drive.TotalSize;
                    break;
                }
            }

            //set free disk size threshold limit as 12% of total disk size
            DiskfreeSpaceGB = System.Convert.ToUInt64(DiskSize  * .12);

            // WQL event watcher with Event arguments
            WqlEventQuery q = new WqlEventQuery("__InstanceModificationEvent",
            new TimeSpan(0, 0, 1),
            string.Format("TargetInstance isa \"Win32_LogicalDisk\" AND TargetInstance.DeviceID = \"C:\" AND Targetinstance.FreeSpace < {0}", DiskfreeSpaceGB));

            while (true)
            {
                ManagementEventWatcher w = new ManagementEventWatcher();
                w.Query = q;
                var win32disk_c = w.WaitForNextEvent();
                w.Stop();

                if (callbackEvent != null)
                {
                    DiskEventArgs args = new DiskEventArgs();

                    args.SystemDiskSize = (ulong)DiskSize;
                    args.SystemDiskFreeSpace = System.Convert.ToUInt64(((ManagementBaseObject)win32disk_c["TargetInstance"])["FreeSpace"]);
                    callbackEvent(null, args);
                }
              // 3,600,000 ms is one hour with no watcher running, so the callback fires at most
              // once an hour.
              Thread.Sleep(3600000);   
            }            
        }
    }
}
