/*
 * Holds command lines, file paths, message text, registry value names and process names as public
 * static strings for other code to read. Paths are rooted at AppLocation, the current AppDomain's
 * base directory, and are built once when the type is first initialized. Several commands
 * concatenate fields declared above them, which relies on static initializers running in textual
 * order. Every field is writable, so any caller can reassign one at runtime.
 */
using System.IO;

namespace SMCommon
{
    public class SMConstants
    {
        #region MPS related constants

        /// <summary>
        /// A bare file name, so starting it depends on Windows finding it through its normal
        /// executable search rather than in a fixed folder.
        /// </summary>
        public static string CommandExe = @"cmd.exe";

        /// <summary>
        /// Computed once at type initialization; this INF path also feeds the install and uninstall
        /// command strings declared below it, which must stay after this line.
        /// </summary>
        public static string PDFsFilterInfPath = Path.Combine(AppLocation, @"PDFsFilter\FilterInstallation\PDFsFilter.inf");
        public static string PDFsFilterSysPath = Path.Combine(AppLocation, @"PDFsFilter\PDFsFilter.sys");

        //inf file
        public static string PDFsFilterInf =  @"""%SystemRoot%\system32\InfDefaultInstall.exe"" " + @"" + PDFsFilterInfPath;

        //net start CmdLine file mini file system filter
        public static string NetStartPDFsFilter = "sc start PDFsFilter";

        /// <summary>
        /// Must stay declared above UninstallPDFsFilterInf: static initializers run in order, and
        /// an unset field would be concatenated as an empty string, leaving that command without
        /// its program.
        /// </summary>
        public static string RUNDLL32Exe = @"C:\Windows\System32\RUNDLL32.exe";

        /// <summary>
        /// Runs the INF's DefaultUninstall section through RUNDLL32Exe.
        /// </summary>
        public static string UninstallPDFsFilterInf = RUNDLL32Exe + @" SETUPAPI.DLL,InstallHinfSection DefaultUninstall 132 " + PDFsFilterInfPath;

        //net stop CmdLine file mini file system filter
        public static string UninstallNetStopPDFsFilter = "sc stop PDFsFilter";

        public static string RegSvr32Exe = @"c:\Windows\System32\regsvr32.exe";
       
        //MPS Service monitoring args
        public static string TalneniaToolServiceArgs = @" _monitor_service";


        /// <summary>
        /// AppLocation ends with a separator, so Path.Combine followed by the literal backslash
        /// yields one well-formed path; it is quoted, so a path with spaces stays one argument.
        /// </summary>
        public static string RegisterIncinerator = @"regsvr32.exe " + @"""" + (Path.Combine(AppLocation, @"Incinerator")) + @"\Talnenia.ShellExt.dll""";
        /// <summary>
        /// Same quoted DLL path as RegisterIncinerator, with /u so regsvr32 unregisters the DLL
        /// instead of registering it.
        /// </summary>
        public static string UnRegisterIncinerator = @"regsvr32.exe " + @"/u """ + (Path.Combine(AppLocation, @"Incinerator")) + @"\Talnenia.ShellExt.dll""";


        #endregion

        #region SM EventToaster constants
        public static string CloseApp = "Are you sure you want to close the application?";
        public static string AVDisplaySS = "Antivirus Co-existence by SystemCare";
        public static string AVDisplaySM = "File System Protection by SystemMechanic";
        public static string AVScanSM = "Parallel Scanning by SystemMechanic";
        public static string PGNavView = "Navigate to the Page as shown in the ToolTip";
        public static string PGNavTrackers = "A Web Tracking Script has been found";
        #endregion

        #region Red alert
        public static string AVDisplaySSScan = "Systemcare runs in the background while System Mechanic works in the foreground.";
        /// <summary>
        /// The escaped quotes put double quotes around the setting name inside the message text.
        /// </summary>
        public static string AVDisplaySSSettings = "\"Enable protection of System Mechanic scans\" setting enables AV-Secure for you.";
        #endregion

        #region Install state
        public static string PGInstalled = "ProgroamGuard Installed";
        public static string MKInstalled = "MouseKeyboard Installed";
        #endregion


        #region SM Secure regkey names
        public static string SMDeepScan = "SMDeepScan";
        public static string SMByPass = "SMByPass";
        #endregion

        #region Process Names
        /// <summary>
        /// ToolResultProcessor compares this with Process.ProcessName, which has no .exe extension,
        /// so this name must not carry one either.
        /// </summary>
        public static string TrayAppProcessName = @"SystemMechanic";
        public static string SCUAppProcessName = @"iOLOSCU";
        #endregion

        #region SH process monitoring
        /// <summary>
        /// Unlike the process names above, these include the .exe extension.
        /// </summary>
        public static string GovernorFilesName = "talneniaGovernor.exe";
        public static string MPNSExecutableName = @"MPNS.exe";
        #endregion

        #region SysInfoSnapshot
        public static string SOSnapshot = @"SysInfoSnapshot.exe";
        #endregion
        
        #region AppLocation
        /// <summary>
        /// Read afresh on every access, but the path fields above capture its value only once, when
        /// the class initializes.
        /// </summary>
        public static string AppLocation
        {
            get
            {
                return System.AppDomain.CurrentDomain.BaseDirectory;
            }
        }
        #endregion
    }
}
