/*
 * Declares the switch names the app looks up and a CommandLine subclass that registers -c, /s and
 * -f. Read-only properties then answer questions about the parsed arguments through the base
 * GetParameter lookup.
 */
using talnenia.Common;
using talnenia.Controller;

namespace SystemMechanic
{
    /// <summary>
    /// These strings are the keys passed to GetParameter, so each property below depends on their
    /// exact spelling.
    /// </summary>
    public static class CommandConstants
    {
        public static string Analyze = "/Analyze";
        public static string Repair = "/Repair";
        public static string ActiveCare = "/ActiveCare";
        public static string ActiveCare2 = "/ActiveCare2";
        public static string Automation = "/Automation";
        public static string DebugLog = "/DebugLog";
    };
    public class AppCommandLine : CommandLine
    {
        public AppCommandLine() : base()
        {
            this.AddParameter("-c", "sm|pg|bp|mk|ss|sr|ds", "", "Selects one of System Mechanic components.");
            this.AddParameter("/s", "", "", "Opens a component specified by -c parameter in a standalone mode");
            this.AddParameter("-f", "", "", "Forces running active care");
        }

        public string MachineID
        {
            get
            {
                // /m is not registered in the constructor. If it is specified without a value, a
                // random string from Utils.GetRandomString is returned; if it is absent, the
                // result is empty.
                Parameter p = this.GetParameter("/m");
                if (p?.IsSpecified == true)
                {
                    return string.IsNullOrEmpty(p.Value) ? Utils.GetRandomString() : p.Value;
                }
                return "";
            }
        }

        /// <summary>
        /// These flags only test that the parameter exists, not IsSpecified; ForceActiveCare below
        /// also requires IsSpecified.
        /// </summary>
        public bool IsActiveCare { get => (this.GetParameter(CommandConstants.ActiveCare) != null); }
        public bool IsActiveCare2 { get => (this.GetParameter(CommandConstants.ActiveCare2) != null); }
        public bool ForceActiveCare { get => (this.GetParameter("-f") is Parameter p && p != null && p.IsSpecified); }
        public bool IsAnalyze { get => (this.GetParameter(CommandConstants.Analyze) != null); }
        public bool IsRepair { get => (this.GetParameter(CommandConstants.Repair) != null); }
        public bool IsDebugLog { get => (this.GetParameter(CommandConstants.DebugLog) != null); }
        public bool IsAutomation { get => (this.GetParameter(CommandConstants.Automation) != null); }
        public string OutputFile
        {
            get
            {
                // Analyze is checked before Repair, so if both are specified the /Analyze value is
                // returned. If neither is specified, the result is an empty string.
                Parameter p = this.GetParameter(CommandConstants.Analyze);
                if (p != null && p.IsSpecified) return p.Value;
                p = this.GetParameter(CommandConstants.Repair);
                if (p != null && p.IsSpecified) return p.Value;
                return "";
            }
        }
    }
}
