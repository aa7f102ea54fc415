/*
 * Shared string names for the updater: the executable and batch script file names, uninstall and
 * app GUIDs, update-check and install labels, installed-product display names, and one numeric
 * wait time.
 */
using System;

namespace talnenia.Common
{
    public static class SmartUpdaterConstants
    {
        /// <summary>
        /// A bare file name with no folder part.
        /// </summary>
        public static string talneniaUpdaterFile = "SCUPrepareInstall.exe";
        public static string MKUninstallGUID = "{4AD454D6-8EB1-434F-A265-5A983F891959}";
        public static string SMUninstallGUID = "{EB13E928-BA3D-459A-A233-206CB6433F3D}";
        public static string NUUninstallGUID = "{EB13E928-BA3D-459A-A233-206CB6433F3D}";
        public static string SMUDUninstallGUID = "{E3020861-C680-4332-81C7-79237A6B2DCD}";
        public static string SCUUninstallGUID = "{84E50DCE-95D8-46F3-8012-1FF30F816AFB}"; 
        /// <summary>
        /// Script file names only; callers supply any path.
        /// </summary>
        public static string InstallUpdateBatchScript = "talneniaOnInstallFromAppUpdate.bat";
        public static string ForceInstallUpdateBatchScript = "talneniaForceInstall.bat";
        public static string SchedulerCheckForUpdate = "SchedulerCheckForUpdate";
        public static string AppCheckForUpdate = "AppCheckForUpdate";
        public static string ManualCheckForUpdate = "ManualCheckForUpdate";
        public static string Uninstall = "Uninstall";
        public static string InstallPG = "SCUInstallPG";
        public static string InstallMK = "SCUInstallMK";
        public static string InstallSM = "SCUInstallSM";
        public static string InstallBP = "SCUInstallBP";
        public static string InstallP360 = "SCUInstallP360";
        public static string PGInstalled = "Procesguard";
        public static string MKInstalled = "Memory Mechanic";
        public static string SMInstalled = "System Mechanic";
        public static string SMAppGuid = "0685EE2B-82C6-41E6-A107-F011D8788AA9";
        public static string SmartUpdaterGuid = "{01275425-1AC1-43CD-9305-C4D654B93CCD}";
        /// <summary>
        /// Computed as 1000 × 60 × 10 = 600,000 and stored as a double; the trailing ten-minute
        /// note holds when the value is read as milliseconds.
        /// </summary>
        public static double UpdateWaitTime = 1000 * 60 * 10; // 10 Min
    }
}
