/*
 * Writes the embedded browser emulation value to the registry for the running program, and checks
 * by process name whether common browsers are running. FixBrowserVersion derives the value from
 * the highest Internet Explorer major version found in the registry and writes it under two
 * registry roots.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;

namespace talnenia.Controller
{
    public class BrowserHelper
    {

        public static void FixBrowserVersion()
        {
            string programName = AppDomain.CurrentDomain.FriendlyName;
            // The AppDomain friendly name is used as the registry value name.
            int embValue = GetEmbVersion();

            SetBrowserRegKey(SMCommon.Properties.Annotations.BrowoserEmbMainRegKey, programName, embValue);
            SetBrowserRegKey(SMCommon.Properties.Annotations.BrowserEmbWOW6432RegKey, programName, embValue);
        }

        public static int GetEmbVersion()
        {
            int version = GetInternetExplorerMajorVersion();
            // Worked values: version 11 gives 11001, 9 gives 9999, and 8 gives 8888. Version 7,
            // anything lower, and 0 when nothing could be read all give 7000.
            if (version > 9)
            {
                return version * 1000 + 1; // value for IE10+ standards mode
            }
            else if (version > 7)
            {
                return version * 1111; // value for IE7/8/9 mode
            }
            else
            {
                return 7000; // value for IE7 legacy mode
            }
        }

        private static void SetBrowserRegKey(string regkey, string programName, int value)
        {
            try
            {
                // Any failure here, such as missing write permission, is swallowed, so that
                // registry root is silently left unchanged.
                Registry.SetValue(regkey + SMCommon.Properties.Annotations.BrowserEmbMain, programName, value);
            }
            catch (Exception)
            {
            }
        }

        private static int GetInternetExplorerMajorVersion()
        {
            string path = SMCommon.Properties.Annotations.BrowserIE;
            string[] keyname = { SMCommon.Properties.Annotations.BrowserIE_Version, SMCommon.Properties.Annotations.BrowserIE_version, SMCommon.Properties.Annotations.BrowserIE_Svcver, SMCommon.Properties.Annotations.BrowserIE_Svcversion };
            int result = 0;
            for (int i = 0; i < keyname.Length; i++)
            {
                
                // Registry.GetValue returns the default when the value is missing, and
                // Convert.ToString turns a null result into an empty string. Text that then fails
                // int.TryParse is skipped.
                string version = Convert.ToString(Registry.GetValue(path, keyname[i], SMCommon.Properties.Annotations.BrowserDefaultIEVersion));
                if (version != null)
                {
                    // Only the text before the first dot is kept, so 11.0.19041 becomes 11, and
                    // the highest major across the four values wins. A leading dot (pos 0) keeps
                    // the whole text, which then fails to parse.
                    int pos = version.IndexOf('.');
                    if (pos > 0)
                    {
                        version = version.Substring(0, pos);
                    }

                    int major = 0;
                    if(int.TryParse(version, out major))
                    {
                        result = Math.Max(result, major);
                    }
                }
            }
            return result;
        }

        #region  Browser Run Status

        public static bool IsProcessRunning(string processName)
        {
            const string splitKey = ".";
            // Only the text before the first dot is kept, so chrome.exe becomes chrome, because
            // processes are looked up by name without an extension.
            int processCount = Process.GetProcessesByName(processName.Split(splitKey.ToCharArray()[0])[0]).Count();
            return processCount > 0;
        }

        public static bool IsChromeRunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserChrome); }
        }

        public static bool IsFireFoxRunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserFirefox); }
        }

        public static bool IsOperaRunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserOpera); }
        }

        public static bool IsSafariRunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserSafari); }
        }

        public static bool IsIERunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserIExpore); }
        }

        public static bool IsEdgeRunning
        {
            get { return IsProcessRunning(SMCommon.Properties.Annotations.BrowserEdge); }
        }

        #endregion
    }
}
