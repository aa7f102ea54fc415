/*
 * Exposes the program's command-line switches as typed properties on top of the CommandLine
 * parser. The constructor registers a few switches before parsing. Each property then looks its
 * entry up through GetParameter, which ignores a leading '/' or '-' and, by default, letter case.
 * Properties read meaningful values only after Parse or Validate has run. Presence properties test
 * whether an entry exists or is flagged as given, string properties fall back to an empty string,
 * and IsDebugLog also reads a machine-wide registry value.
 */
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;

namespace talnenia.Common
{
    /// <summary>
    /// Switch names shared by the getters below; they are static fields, not consts, so they can be
    /// reassigned at run time.
    /// </summary>
    public static class CommandConstants
    {
        public static string Analyze = @"Analyze";
        public static string Repair = @"Repair";
        public static string EntitlementInfo = @"EntitlementInfo";
        public static string ActiveCare = @"ActiveCare";
        public static string ActiveCare2 = @"ActiveCare2";
        public static string Automation = @"Automation";
        public static string DebugLog = @"DebugLog";
    }

    public class AppCommandLine : CommandLine
    {
        /// <summary>
        /// Registering these means Parse reuses these entries instead of adding new ones. Only the
        /// first two have descriptions, and FormatParamUsage and FormatParam drop entries with
        /// empty descriptions, so only those two appear in the help text.
        /// </summary>
        public AppCommandLine()
            : base()
        {
            AddParameter(@"ForceActiveCare", "", "", @"Used at various site to force Enable ActiveCore");
            AddParameter(@"ForceAVDefs", "", "", @"Used at various site to force update latests AV definitions");
            AddParameter("Uninstalling", "", "", "");
            AddParameter("REGEMAIL", "", "", @"");
            AddParameter("REGKEY", "", "", @"");
            AddParameter("Reserved1", "", "", @"");
            AddParameter("Reserved2", "", "", @"");
        }

        public string MachineID
        {
            get
            {
                CommandLine.Parameter param = GetParameter("MachineId");
                // "/MachineId abc" gives "abc". A bare "/MachineId" leaves the empty default
                // value, so the result comes from GetRandomString, called again on each read. With
                // no such argument the result is "".
                return param != null
                    ? param.IsSpecified ? string.IsNullOrEmpty(param.Value) ? Controller.Utils.GetRandomString() : param.Value
                    : ""
                    :
                    "";
            }
        }

        public bool IsActiveCare
        {
            // ActiveCare is not registered in the constructor, so its entry only exists once Parse
            // has met it; existence alone marks it as given. The same holds for ActiveCare2,
            // EntitlementInfo, Analyze, Repair and Automation below.
            get { return GetParameter(CommandConstants.ActiveCare) != null; }
        }

        public bool IsActiveCare2
        {
            get { return GetParameter(CommandConstants.ActiveCare2) != null; }
        }

        public bool ForceActiveCare
        {
            get
            {
                CommandLine.Parameter param = GetParameter("ForceActiveCare");
                // ForceActiveCare is registered in the constructor, so its entry always exists;
                // the switch counts as given only through IsSpecified.
                return param != null ? param.IsSpecified : false;
            }
        }

        public bool ForceAVDefs
        {
            get
            {
                CommandLine.Parameter param = GetParameter("ForceAVDefs");
                return param != null ? param.IsSpecified : false;
            }
        }

        public bool ForceAVRestartDialog
        {
            get
            {
                // The switch is spelled ForceAVRestartDlg and is not registered, so the null check
                // covers its absence.
                CommandLine.Parameter param = GetParameter("ForceAVRestartDlg");
                return param != null ? param.IsSpecified : false;
            }
        }

        public bool IsEntitlementInfo
        {
            get { return GetParameter(CommandConstants.EntitlementInfo) != null; }
        }

        public bool IsAnalyze
        {
            get { return GetParameter(CommandConstants.Analyze) != null; }
        }

        public bool IsRepair
        {
            get { return GetParameter(CommandConstants.Repair) != null; }
        }

        public string Profile
        {
            get
            {
                CommandLine.Parameter param = GetParameter("Profile");
                // Unlike the other string getters, this returns null when the switch is absent. A
                // bare "/Profile" returns the empty default.
                return param == null ? null : param.Value;
            }
        }

        public bool IsDebugLog
        {
            get
            {
                // Debug logging is on if either the switch is given or the registry level is
                // positive; the registry is read anew on every access.
                var debug = GetParameter(CommandConstants.DebugLog) != null;

                var dwDebugLog = 0;
                // Reading TalneniaFolderPaths here triggers that class's static setup on first
                // use.
                var registryPath = @"SOFTWARE\" + TalneniaFolderPaths.CompanyNameFolder;
                try
                {
                    // The 64-bit view makes a 32-bit process read the same HKLM key as a 64-bit
                    // one, instead of the redirected one.
                    using (var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (var talnenia = registryKey.OpenSubKey(registryPath))
                        {
                            // A missing key or value yields null; ToString accepts both numeric
                            // and string registry values.
                            string regval = talnenia == null ? null : talnenia.GetValue("DebugLogLevel")?.ToString();
                            // TryParse leaves 0 on null or non-numeric text: "2" gives 2 and turns
                            // logging on, while "abc" gives 0.
                            int.TryParse(regval, out dwDebugLog);
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                // Traced on every read, not just when the level changes.
                Trace.WriteLine($@"debug log level: {dwDebugLog}");

                // Zero and negative levels both count as off.
                return debug || dwDebugLog > 0;
            }
        }

        public bool IsAutomation
        {
            get { return GetParameter(CommandConstants.Automation) != null; }
        }

        public string OutputFileAnalyze
        {
            get
            {
                CommandLine.Parameter param = GetParameter(CommandConstants.Analyze);
                // "/Analyze out.txt" and "/Analyze=out.txt" both give "out.txt"; a bare "/Analyze"
                // gives "".
                return param != null ? param.IsSpecified ? param.Value : @"" : "";
            }
        }

        public string OutputFileRepair
        {
            get
            {
                CommandLine.Parameter param = GetParameter(CommandConstants.Repair);
                return param != null && param.IsSpecified ? param.Value : "";
            }
        }

        public string EntitlementOutputFile
        {
            get
            {
                CommandLine.Parameter param = GetParameter(CommandConstants.EntitlementInfo);
                return param != null ? param.IsSpecified ? param.Value : @"" : "";
            }
        }


        /// <summary>
        /// Registered in the constructor, so only IsSpecified tells whether it was given.
        /// </summary>
        public bool IsUninstalling
        {
            get
            {
                CommandLine.Parameter param = GetParameter("Uninstalling");
                return param != null ? param.IsSpecified : false;
            }
        }

        public string RegActivationEmail
        {
            get
            {
                CommandLine.Parameter param = GetParameter("REGEMAIL");
                return param != null ? param.IsSpecified ? param.Value : @"" : "";
            }
        }

        /// <summary>
        /// "/REGKEY=abc" reuses the registered REGKEY entry, because GetParameter strips the slash,
        /// and yields "abc".
        /// </summary>
        public string RegActivationKey
        {
            get
            {
                CommandLine.Parameter param = GetParameter("REGKEY");
                return param != null ? param.IsSpecified ? param.Value : @"" : "";
            }
        }
    }
}
