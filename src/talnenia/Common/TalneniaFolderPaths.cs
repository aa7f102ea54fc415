/*
 * Builds the program's folder, file and executable paths as static fields, mostly under the
 * machine-wide application data folder and the temp folder. Field initializers run in textual
 * order before the static constructor. That order matters: a field that reads another one must
 * stay below it, because Path.Combine throws on a null part. The static constructor then fills two
 * process-level environment variables if they are missing. Paths follow from the running process
 * and the current environment, not from fixed drive letters.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace talnenia.Common
{
    public static class TalneniaFolderPaths
    {
        /// <summary>
        /// Must stay above AppDataFolder and TempLogFolderPath, which combine it during
        /// initialization.
        /// </summary>
        public static string CompanyNameFolder = @"talnenia";
        /// <summary>
        /// Depends on CommonConstants being initialized when this class loads.
        /// </summary>
        public static string CompanyNameProduct = CommonConstants.SystemMechanicTitle;

        // This is relative to Program Data All Users
        // C:\ProgramData\talnenia
        public static string AppDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            CompanyNameFolder);

        // C:\ProgramData\talnenia\Updater
        public static string UpdaterFolder = Path.Combine(AppDataFolder, @"Updater");

        // C:\ProgramData\talnenia\Logs
        public static string LogsFolder = Path.Combine(AppDataFolder, @"Logs");

        // C:\ProgramData\talnenia\<application name>
        public static string AppDataProductFolder = Path.Combine(AppDataFolder, CommonConstants.ApplicationName);

        // C:\ProgramData\talnenia\SDK
        public static string SDKFolderPath = Path.Combine(AppDataFolder, @"SDK");

        // C:\ProgramData\talnenia\SDK\DSLinux\DriveScrubber.iso
        public static string DSLinuxISOFile = Path.Combine(SDKFolderPath, @"DSLinux", @"DriveScrubber.iso");


        // C:\Program Files\talnenia\SystemMechanic\smu.exe
        public static string ExecutableFullName = Process.GetCurrentProcess().MainModule.FileName;

        // C:\Program Files\talnenia\SystemMechanic
        public static string AppLocation = Path.GetDirectoryName(ExecutableFullName);

        // C:\Program Files\Common Files\talnenia\ActiveCore
        public static string ActiveCoreLocation
        {
            get
            {
                // Recomputed on each read, unlike the fields, which are fixed once at type load.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    CompanyNameFolder, @"ActiveCore");
            }
        }

        // SystemMechanic.exe
        public static string SystemMechanicExecutableName = CommonConstants.ApplicationExeName;

        //PrivacyGuardian.exe
        public static string PrivacyGuardianExecutableName = @"PrivacyGuardian.exe";

        // ActiveSync.exe
        public static string ActiveCommExecutableName = @"ActiveSync.exe";

        // ActiveSync.exe
        public static string ActiveSyncExecutableName = @"ActiveSync.exe";

        // PortHistoryScanner.exe
        public static string PortScannerExecutableName = @"PortHistoryScanner.exe";

        // SmartScanner.exe
        public static string SmartScannerExecutableName = @"SmartScanner.exe";

        // C:\Windows\Temp\talnenia
        public static string TempLogFolderPath = Path.Combine(Path.GetTempPath(), CompanyNameFolder);

        // C:\Windows\Temp\talnenia\Backup - for migration
        public static string BackupFolderPath = Path.Combine(TempLogFolderPath, @"Backup");

        // C:\Windows\Temp\talnenia\Backup\smp_settings.xml - for migration
        public static string LegacySettingsFile = Path.Combine(BackupFolderPath, @"smp_settings.xml");

        // C:\Windows\Temp\talnenia\install.log - log file location for install log
        public static string InstallLogFile = Path.Combine(TempLogFolderPath, @"install.log");

        // C:\Windows\Temp\...
        public static string FileWatcherFileName = @"SystemMechanicFileWatcher";
        /// <summary>
        /// Must stay below FileWatcherFileName and TempLogFolderPath; otherwise a null part would
        /// make Path.Combine throw during type initialization.
        /// </summary>
        public static string FileWatcherFile = Path.Combine(TempLogFolderPath, FileWatcherFileName);

        /// <summary>
        /// Runs after every field initializer, so AppDataFolder is already set when it is used
        /// below.
        /// </summary>
        static TalneniaFolderPaths()
        {
            if (Environment.GetEnvironmentVariable("pipProgramFiles") == null)
            {
                // Takes the executable's file name without its extension; the variable is changed
                // for this process only.
                Environment.SetEnvironmentVariable("pipProgramFiles", Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName));
            }

            if (Environment.GetEnvironmentVariable("pipProgramData") == null)
            {
                // Existing values are kept, so a value set before launch takes precedence.
                Environment.SetEnvironmentVariable("pipProgramData", AppDataFolder);
            }
        }
    }
}
