/*
 * Runs the library once from the command line. It parses the arguments and prints the guide when
 * it is asked for or when the arguments are invalid. Otherwise it initialises the controller and
 * the entitlements, prints the active product's licence facts, flips one user setting and reads it
 * back, and records a history row. It then prints the help link, activates a key when one is
 * given, and logs before shutting down. The controller is initialised before any other library
 * call and disposed last.
 */
using System;
using System.Linq;
using talnenia.Common;
using talnenia.Controller;
using talnenia.Controller.SQLite;

namespace talnenia.Example
{
    /// <summary>
    /// The library as the program uses it: its command line, entitlements, settings, history,
    /// links, activation and logging.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var cmd = new AppCommandLine { Description = "Example of the talnenia library." };
            cmd.AddParameter("Help", "", "", "Prints this guide");
            // When Validate fails, DisplayGuide is not read; the guide is printed in both cases.
            if (!cmd.Validate(args) || cmd.DisplayGuide)
            {
                Console.WriteLine(cmd.FormatGuide());
                // Asking for the guide with valid arguments exits with 0; invalid arguments exit
                // with 1.
                return cmd.IsValid ? 0 : 1;
            }

            // The debug flag is set before Initialize, so Initialize already runs with it in
            // force.
            Controller.Controller.IsDebugLog = cmd.IsDebugLog;
            Controller.Controller.Instance.Initialize("Example");
            bool kept = EntitlementController.Initialize();
            // When Initialize returns false, 0 is printed instead of the product count.
            Console.WriteLine("Products kept: {0}", kept ? EntitlementController.Products.Count : 0);
            Console.WriteLine("Active product: {0} ({1})", EntitlementController.ProductName, EntitlementController.ProductId);
            Console.WriteLine("Licence state: {0}, licensed: {1}", EntitlementController.LicenseState, EntitlementController.Performance.IsLicensed);
            Console.WriteLine("Features: telemetry {0}, events interval {1} min, memory threshold {2}%",
                EntitlementController.EnableTelemetry, EntitlementController.EventsReportingMinInterval, EntitlementController.MemoryUseThreshold);

            // Each run flips the stored value, so two runs in a row end where they started.
            Settings.UserData.AutoUpdateSoftware = !Settings.UserData.AutoUpdateSoftware;
            // This is a new UserData, not the shared Settings.UserData, so the value printed is
            // what a fresh load gives rather than the cached instance.
            Console.WriteLine("Setting AutoUpdateSoftware, read back from its file: {0}", new UserData().AutoUpdateSoftware);

            UserDBController.Instance.InsertHistory("EX1", "Example tool", "3", "", DateTime.Now.Ticks.ToString(), "Example run");
            // Last with a predicate throws InvalidOperationException when no row has ToolID "EX1",
            // so this line relies on the insert above having reached HistoryTable.Data.
            var run = UserDBController.Instance.HistoryTable.Data.Last(h => h.ToolID == "EX1");
            Console.WriteLine("History: {0} ran, {1} items, {2}; {3} runs recorded", run.ToolName, run.ItemsCount, run.Type, UserDBController.Instance.HistoryTable.Data.Length);

            Console.WriteLine("Help link: {0}", EntitlementController.GetHelpLink());

            // Activation runs only when a key was given; the email passed with it may be empty.
            if (!string.IsNullOrEmpty(cmd.RegActivationKey))
            {
                try
                {
                    Console.WriteLine("ActivateLicense({0}): {1}", cmd.RegActivationKey, EntitlementController.ActivateLicense(cmd.RegActivationKey, cmd.RegActivationEmail));
                }
                catch (FormatException e)
                {
                    // With no product kept, the ids sent are the defaults, and the default ECommId
                    // is no GUID.
                    Console.WriteLine("ActivateLicense({0}) failed: {1}", cmd.RegActivationKey, e.Message);
                }
                Console.WriteLine("Licence state after: {0}", EntitlementController.LicenseState);
            }

            Logging.Log("Example finished", Microsoft.Practices.Prism.Logging.Category.Info);
            // The flush happens before Dispose, while the controller is still up.
            SMCommon.Telemetry.Active.Flush();
            Console.WriteLine("Logged to {0}", TalneniaFolderPaths.AppDataFolder);
            Controller.Controller.Instance.Dispose();
            return 0;
        }
    }
}
