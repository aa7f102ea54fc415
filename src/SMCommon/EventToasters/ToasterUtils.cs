/*
 * Launches the ActiveSync toaster executable for an event ID and reports the outcome, and can also
 * show the SMFree expiry toaster. CheckSMFree checks the active product and the process count,
 * then DisplaySMFreeToaster logs the event and calls the bool overload of DisplayToaster. Both
 * DisplayToaster overloads resolve the executable path, build the arguments, and poll once a
 * second until no process with the executable's name is running before they launch it. They differ
 * in how long they wait and in what they return. GetInstalled writes the static _guid based on the
 * instance field _talnenia.
 */
using talnenia.Common;
using talnenia.Controller;
using System;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace SMCommon.EventToasters
{
    public class ToasterUtils
    {
        /// <summary>
        /// The constructor never assigns this, so it holds the enum's default value until
        /// GetInstalled's registry lookup succeeds.
        /// </summary>
        InstalledProduct _talnenia;
        /// <summary>
        /// This is static, so every instance shares whatever the last GetInstalled call wrote; it
        /// is empty before any call.
        /// </summary>
        private static string _guid = String.Empty;

        /// <summary>
        /// This resource text is parsed with int.Parse in DisplaySMFreeToaster to get the event ID;
        /// non-numeric text throws there, and the exception is caught and logged.
        /// </summary>
        private static string m_ClickOnceIdentity = SMCommon.Properties.Annotations.ClickOnceIdentity;

        public ToasterUtils() { }

        #region Events

        public static void CheckSMFree()
        {
            // The product ID match is case-insensitive; any other active product returns without a
            // toaster.
            if (!EntitlementController.ActiveProduct.ProductId.Equals(ProductIDModern.GetModernProductIdForLegacySMFree(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (MultiTalneniaRunning() == true)
            {
                return;
            }

            DisplaySMFreeToaster();
        }

        private static void DisplaySMFreeToaster()
        {
            try
            {
                Logging.Log("SMFreeExpiry Event: At " + DateTime.Now, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Medium);
                dynamic eventParams = new ExpandoObject();
                eventParams.SMFreeExpiryTime = DateTime.Now;
                EventLogger.Log(MessagesSource.enSystemMechanic, MessagesIds.SM_FREE_EXIT_UPGRADE, eventParams);
                // This call overrides the 24-hour rule and does not wait for the toaster to exit,
                // and the bool result is ignored.
                DisplayToaster(int.Parse(m_ClickOnceIdentity), true, false);
                Logging.Log("SMFreeExpiry Event: Displayed At " + DateTime.Now, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Medium);
            }
            catch (Exception e)
            {
                Logging.Log("SMFreeExpiry Event: " + e.Message, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Medium);
            }
        }

        /// <summary>
        /// This method displays the toaster and reports whether it succeeded
        /// </summary>
        /// <param name="eventId">event Id</param>
        /// <param name="OverRide24HourRule">if true, Override 24 hour rule</param>
        /// <returns></returns>
        public static bool DisplayToaster(int eventId, bool OverRide24HourRule, bool waitForProcExit)
        {
            // If the combined path is a directory, the executable is looked for inside a folder of
            // the same name (AppLocation, name, name). If neither location holds a file, the path
            // becomes empty and the method returns false after logging the arguments.
            string activeSyncexeLocation = Path.Combine(SMConstants.AppLocation, TalneniaFolderPaths.ActiveSyncExecutableName);
            if (Directory.Exists(activeSyncexeLocation))
            {
                activeSyncexeLocation = Path.Combine(activeSyncexeLocation, TalneniaFolderPaths.ActiveSyncExecutableName);
            }
            if (!File.Exists(activeSyncexeLocation))
            {
                activeSyncexeLocation = string.Empty;
            }

            // The event ID fills the ToasterArguments format, and then either the override
            // argument or the default argument is appended, so exactly one of the two is present.
            string argus = string.Format(SMCommon.Properties.Annotations.ToasterArguments, eventId) + (OverRide24HourRule ? SMCommon.Properties.Annotations.ToasterOverRide24HourArgument : SMCommon.Properties.Annotations.ToasterDefaultArgument);

            Logging.Log(argus, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Low);

            if (string.IsNullOrEmpty(activeSyncexeLocation))
            {
                Logging.Log("ActiveSync Exe not found!", Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Low);
                return false;
            }

            int iteratorCount = 0;
            // Each check of a running toaster sleeps one second. After the sixth sleep the count
            // reaches 6, which exceeds 5, and the loop ends without checking again. The method
            // therefore gives up after about six seconds, even if the toaster closed during that
            // last sleep.
            while (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(TalneniaFolderPaths.ActiveSyncExecutableName)).Count() > 0)
            {
                Thread.Sleep(1000);
                iteratorCount++;
                if (iteratorCount > 5)
                    break;
            }

            if (iteratorCount > 5)
            {
                Logging.Log("DisplayToaster for eventId: " + eventId.ToString() + ": Returned without executing past toaster isn't closed yet", Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Medium);
                return false;
            }

            using Process processLaunched = CommonUtil.OpenWithStartInfo(activeSyncexeLocation, argus);

            // When waiting, the result is true only for exit code 0 and false when no process came
            // back. When not waiting, true is returned without looking at the launched process.
            if (waitForProcExit)
            {
                if (processLaunched != null)
                {
                    // wait until it is done
                    while (!processLaunched.HasExited)
                    {
                        Thread.Sleep(1000);
                    }
                    return (processLaunched.ExitCode == 0);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This method returns toaster exit code
        /// </summary>
        /// <param name="eventId">event Id</param>
        /// <param name="displayArgs">Display properties required for toaster display</param>
        /// <returns></returns>
        public static int DisplayToaster(int eventId, string displayArgs)
        {
            string activeSyncexeLocation = Path.Combine(SMConstants.AppLocation, TalneniaFolderPaths.ActiveSyncExecutableName);
            if (Directory.Exists(activeSyncexeLocation))
            {
                activeSyncexeLocation = Path.Combine(activeSyncexeLocation, TalneniaFolderPaths.ActiveSyncExecutableName);
            }
            if (!File.Exists(activeSyncexeLocation))
            {
                activeSyncexeLocation = string.Empty;
            }

            if (string.IsNullOrEmpty(activeSyncexeLocation))
            {
                Logging.Log("ActiveSync Exe not found!", Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Low);
                return (int)ToasterExitStatus.Failure;
            }

            string argus = string.Empty;
            // Non-empty displayArgs are used verbatim. Otherwise only the formatted event ID is
            // used, with neither of the suffixes that the other overload appends.
            if (string.IsNullOrEmpty(displayArgs))
                argus = string.Format(SMCommon.Properties.Annotations.ToasterArguments, eventId);
            else
                argus = displayArgs;
            if (!string.IsNullOrEmpty(argus))
            {
                Logging.Log(argus, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Low);
            }
            int iteratorCount = 0;
            // This loop allows up to sixteen one-second sleeps and then checks once more. A
            // toaster that closed during the last sleep therefore still lets the launch go ahead;
            // ToasterIsOccupied is returned only if the toaster is still running.
            while (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(TalneniaFolderPaths.ActiveSyncExecutableName)).Count() > 0)
            {
                Thread.Sleep(1000);
                iteratorCount++;
                if (iteratorCount > 15)
                    break;
            }

            if (iteratorCount > 15)
            {
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(TalneniaFolderPaths.ActiveSyncExecutableName)).Count() > 0)
                {
                    return (int)ToasterExitStatus.ToasterIsOccupied;
                }
            }

            using Process processLaunched = CommonUtil.OpenWithStartInfo(activeSyncexeLocation, argus);

            // wait until it is done
            if (processLaunched != null)
            {
                // This waits for the launched process with no timeout and returns its raw exit
                // code, so callers see either that code or a ToasterExitStatus value cast to int.
                while (!processLaunched.HasExited)
                {
                    Thread.Sleep(1000);
                }
                return processLaunched.ExitCode;
            }
            else 
            {
                return (int)ToasterExitStatus.Failure;
            }
        }



        public static bool MultiTalneniaRunning()
        {
            bool iolorunning = false;
            // The result is true only when more than one process with this resource name exists; a
            // single process gives false.
            if (Process.GetProcessesByName(SMCommon.Properties.Annotations.SystemShieldMemory).Length > 1)
            {
                iolorunning = true;
            }
            return iolorunning;
        }


        /// <summary>
        /// The registry lookup can only switch the product to SystemCheckup; otherwise _talnenia
        /// keeps its current value.
        /// </summary>
        private void GetInstalled()
        {
            string p, s;
            if (CommonUtil.GetSCUProductPropertiesFromRegistry(out p, out s))
            {
                _talnenia = InstalledProduct.SystemCheckup;
            }


            string ss = string.Empty;
            _guid = "";

            // Any value other than the two listed cases leaves _guid and ss empty, so the log line
            // carries only the AppUpdateLog prefix.
            switch (_talnenia)
            {
                case InstalledProduct.SystemMechanic:
                    {
                        _guid = SmartUpdaterConstants.SMUninstallGUID;
                        ss = SMCommon.Properties.Annotations.SM;
                    }
                    break;
                case InstalledProduct.SystemCheckup:
                    {
                        _guid = SmartUpdaterConstants.SCUUninstallGUID;
                        ss = SMCommon.Properties.Annotations.SCU;
                    }
                    break;
            }

            Logging.Log(SMCommon.Properties.Annotations.AppUpdateLog + ss, Microsoft.Practices.Prism.Logging.Category.Info, Microsoft.Practices.Prism.Logging.Priority.Low);
        }

        #endregion Events
    }
}
