/*
 * Builds a bug report from an exception or a message and posts it as JSON to the backend
 * bug-report URL. It does nothing when EntitlementController.SendBugReport is false. The text
 * fields are cut to 510 characters. The header holds the build, UI culture, OS name, user name and
 * silent flag, and the product info is serialized and then encrypted. The OS name comes from WMI,
 * with the registry used as a fallback.
 */
using talnenia.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;

namespace talnenia.Controller
{
    public static class ProductBugReport
    {
        private static Dictionary<string, int> BugMessages = new Dictionary<string, int>();

        public static void CreateBugReport(Exception ex, string message, string exceptionClass, bool isSilent)
        {
            if (EntitlementController.SendBugReport == false)
            {
                return;
            }
            // Every exception raised while building or posting the report is swallowed, so
            // reporting never fails the caller.
            try
            {
                {
                    string stackTrace = "";
                    string exceptionMessage = "";
                    // Without an exception, the caller's message is sent as the stack-trace field
                    // and then cleared, which leaves the header's ExceptionMessage empty.
                    if (ex != null)
                    {
                        stackTrace = ex.StackTrace;
                        exceptionMessage = ex.Message;
                        // For example, a 600-character message keeps only its first 510
                        // characters.
                        if (!string.IsNullOrEmpty(exceptionMessage) && exceptionMessage.Length > 510)
                        {
                            exceptionMessage = exceptionMessage.Substring(0, 510);
                        }

                        // The source is appended before the length check, so the 510 limit applies
                        // to the combined text; for example, class "Foo" with source "Bar" becomes
                        // "Foo:::Bar".
                        exceptionClass = exceptionClass + ":::" + ex.Source;
                        if (!string.IsNullOrEmpty(exceptionClass) && exceptionClass.Length > 510)
                        {
                            exceptionClass = exceptionClass.Substring(0, 510);
                        }
                    }
                    else
                    {
                        stackTrace = message;

                        message = "";
                    }

                    if (!string.IsNullOrEmpty(message) && message.Length > 510)
                    {
                        message = message.Substring(0, 510);
                    }

                    var bug = new ProductBugModel();
                    {
                        // Only the product info is encrypted. The header is plain JSON, and both
                        // are embedded as string fields inside the outer JSON of the bug model.
                        var productInfo = Utils.EncryptString(JsonConvert.SerializeObject(new ProductInfo()));
                        var header = new HeaderInfo()
                        {
                            Build = Utils.GetCurrentProductVersion(),
                            CallstackCRC = exceptionMessage,
                            ExceptionMessage = message,
                            ExceptionClass = exceptionClass,
                            Language = CultureInfo.CurrentUICulture.ToString(),
                            OS = GetOSName(),
                            Silent = isSilent,
                            UserName = Environment.UserName
                        };
                        var serialized_header= JsonConvert.SerializeObject(header);

                        bug.ProductInfo = productInfo;
                        bug.HeaderInfo = serialized_header;
                        bug.BugInfo = stackTrace;
                        var serialized_bug = JsonConvert.SerializeObject(bug);

                        Utils.PostToURL(BackendConstants.BugReport_URL, serialized_bug, "application/json");
                    }
                }
            }
            catch { }
        }

        private static string GetOSName()
        {
            string os = string.Empty;
            try
            {
                var query = "SELECT * FROM Win32_OperatingSystem";
                using var searcher = new ManagementObjectSearcher(query);
                using var results = searcher.Get();
                // Takes the Caption of the first Win32_OperatingSystem instance, giving null when
                // the query returns nothing.
                var firstResult = results.OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
                if (firstResult != null)
                {
                    os = firstResult.ToString();
                }
            }
            catch
            {
            }
            // An empty result, whether from a failed query or a missing caption, falls back to the
            // registry lookup.
            if (string.IsNullOrEmpty(os))
            {
                os = GetOSNameFromRegistry();
            }
            return os;
        }

        private static string HKLM_GetString(string path, string key)
        {
            try
            {
            using RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
            // A missing subkey returns an empty string, and any exception while opening or reading
            // the key also yields an empty string.
            if (rk == null) return "";
            return (string)rk.GetValue(key);
            }
            catch
            {
                return "";
            }
        }
        private static string GetOSNameFromRegistry()
        {
            string productName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string servicePack = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");
            // For example, ProductName "Windows 7 Professional" with CSDVersion "Service Pack 1"
            // becomes "Microsoft Windows 7 Professional Service Pack 1". A name that already
            // starts with "Microsoft" gets no prefix, and an empty service pack adds nothing.
            if (productName != "")
                return (productName.StartsWith("Microsoft") ? "" : "Microsoft ") + productName + (servicePack != "" ? " " + servicePack : "");
            return "";
        }
    }
    /// <summary>
    /// This is the envelope serialized as the request body. ProductInfo holds the encrypted product
    /// JSON, HeaderInfo holds the header JSON, and BugInfo holds the stack trace or the caller's
    /// message.
    /// </summary>
    public class ProductBugModel
    {
        private string _productInfo;
        private string _headerInfo;
        private string _bugInfo;
        private string _processlist;
        public string ProductInfo
        {
            get { return this._productInfo; }
            set { this._productInfo = value; }
        }
        public string HeaderInfo
        {
            get { return this._headerInfo; }
            set { this._headerInfo = value; }
        }
        public string BugInfo
        {
            get { return this._bugInfo; }
            set { this._bugInfo = value; }
        }
        public string ProcessList
        {
            get { return this._processlist; }
            set { this._processlist = value; }
        }
    }
}
