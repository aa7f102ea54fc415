/*
 * Gathers machine and session facts for a Windows desktop app, and builds and sends notification
 * ("toaster") requests. A machine identity comes from the MAC address or BIOS hashed with SHA-256,
 * from the DeviceId library, or from a DPAPI-protected registry value that caches the DeviceId
 * result. ReportEvent throttles event-log entries per InstanceId using a JSON history kept in
 * Settings.ToolData.ProcessedEvents. GetRequest turns an entry into a JSON request, which
 * RequestToaster encodes and sends one call at a time under toasterLock. Other helpers parse dates
 * in several formats, read and write compressed JSON files under a shared lock, and turn WMI
 * hardware queries into Json.NET objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Diagnostics;
using System.Management;
using talnenia.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Principal;
using talnenia.EntitlementDefinitions;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DeviceId.Encoders;
using DeviceId.Formatters;
using DeviceId;
using Category = Microsoft.Practices.Prism.Logging.Category;
using Priority = Microsoft.Practices.Prism.Logging.Priority;
namespace talnenia.Controller
{
    public static class Utils
    {
        /// <summary>
        /// Replaced by every ReportEvent call that has an entry, using the list read back from
        /// settings, so no state the method relies on survives between calls.
        /// </summary>
        static List<ProcessedEventEntry> processedEvents;
        static object stateLock = new object();
        /// <summary>
        /// Lets only one SaveJSONToFile write or ReadJSONFromFile read run at a time in this
        /// process; other processes are not held back.
        /// </summary>
        static object fileLock = new object();

        /// <summary>
        /// Lets only one GetToaster call run at a time, whichever RequestToaster overload started
        /// it.
        /// </summary>
        static object toasterLock = new object();

        static long KiloByte = 1024L;

        static long MegaByte = KiloByte * 1024L;

        static long GigaByte = MegaByte * 1024L;

        static long TeraByte = GigaByte * 1024L;

        static long PetaByte = TeraByte * 1024L;

        /// <summary>
        /// Ordered from largest to smallest, so FormatBytes takes the first unit that does not
        /// exceed the size; each index must match the same index in ResourceUtil.ByteStringFormats.
        /// The trailing 2 and 1 entries pick labels for sizes under a kilobyte without scaling
        /// them.
        /// </summary>
        static long[] byteUnits = new long[] { PetaByte, TeraByte, GigaByte, MegaByte, KiloByte, 2L, 1L };
        /// <summary>
        /// The current tick count is a long digit string, so ConvertToDate normally rebuilds it
        /// from ticks; the value returned has Unspecified kind rather than the Local kind that
        /// DateTime.Now carries.
        /// </summary>
        public static DateTime DateTimeNow { get { return ConvertToDate(DateTime.Now.Ticks.ToString()); } }

        public static string GetRandomString()
        {
            // GetRandomFileName gives a random 8.3 name, so removing the dot leaves 11 letters and
            // digits.
            return System.IO.Path.GetRandomFileName().Replace(".", "");
        }

        /// <summary>
        /// Tries WMI first and takes the MAC of the adapter with the lowest Index; if WMI finds no
        /// adapters, the result is null and the fallback is not tried. Only an exception switches
        /// to NetworkInterface, which takes the fastest interface that is up and is not loopback or
        /// PPP. If both sources fail, the result is empty.
        /// </summary>
        private static string GetPrimaryMacAddress()
        {
            string macAddress = string.Empty;

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE MACAddress != NULL AND MACAddress != ''");

                IEnumerable<ManagementObject> adapters = searcher.Get().Cast<ManagementObject>();

                macAddress = adapters.OrderBy(d => d["Index"]).Select((d) => d["MACAddress"].ToString()).FirstOrDefault();
            }
            catch
            {
                try
                {
                    // PhysicalAddress.ToString gives bare hex digits, while WMI returns a
                    // colon-separated MAC, so the same adapter hashes to different identities
                    // depending on which source answered.
                    macAddress = NetworkInterface.GetAllNetworkInterfaces().Where((nic) => (nic != null) && (nic.OperationalStatus == OperationalStatus.Up) && (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) && (nic.NetworkInterfaceType != NetworkInterfaceType.Ppp)).OrderByDescending((nic) => nic.Speed).First().GetPhysicalAddress().ToString();
                }
                catch
                {
                }
            }
            return macAddress;
        }

        /// <summary>
        /// Appends "SerialNumber:Manufacturer" for each Win32_BIOS instance with no separator
        /// between instances. A WMI failure is logged, and whatever was built before it is
        /// returned.
        /// </summary>
        private static string GetBiosIdentity()
        {
            StringBuilder builder = new StringBuilder();

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_BIOS");

                foreach (ManagementObject bios in searcher.Get())
                {
                    object value = bios["SerialNumber"];

                    builder.Append(Convert.ToString(value));

                    builder.Append(':');

                    value = bios["Manufacturer"];

                    builder.Append(Convert.ToString(value));
                }
            }
            catch (Exception ex)
            {
                Logging.Log(CommonUtil.GetCurrentMethodName(), ex, Category.Exception, Priority.Medium, false);
            }
            return builder.ToString();
        }
        /// <summary>
        /// If Controller.MachineID is already set, it is copied into the MachineID registry value
        /// and returned unchanged. Otherwise the MAC address (or the BIOS identity when no MAC is
        /// found) is hashed with SaltingPassword and returned as 44 Base64 characters, and nothing
        /// is written to the registry. A hashing failure leaves the result empty.
        /// </summary>
        public static string GetMACAddress()
        {
            string machineId = string.Empty;

            StringBuilder identity = new StringBuilder();

            machineId = Controller.MachineID;

            if (!string.IsNullOrEmpty(machineId))
            {
                // CreateSubKey opens the key or creates it, with write access to HKLM, so this
                // branch needs rights to write there.
                using (RegistryKey appKey = Registry.LocalMachine.CreateSubKey(ApplicationConstants.AppRegistryRootPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    appKey.SetValue("MachineID", machineId, RegistryValueKind.String);
                }
            }
            else
            {
                try
                {
                    identity.Append(GetPrimaryMacAddress());

                    // The builder is never null; a null or empty MAC appends nothing, which leaves
                    // the length at zero and brings in the BIOS string.
                    if ((identity == null) || (identity.Length <= 0))
                    {
                        identity.Append(GetBiosIdentity());
                    }
                }
                catch
                {
                    identity.Append(GetBiosIdentity());
                }

                if (identity != null)
                {
                    byte[] identityBytes = Encoding.UTF8.GetBytes(identity.ToString());

                    byte[] saltPlaceholder = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                    try
                    {
                        machineId = Convert.ToBase64String(SaltingPassword(identityBytes, saltPlaceholder));
                    }
                    catch
                    {
                    }
                }
            }
            return machineId;
        }

        /// <summary>
        /// Copies the password bytes and then the salt bytes into one buffer and hashes it; a
        /// 5-byte password with a 6-byte salt hashes an 11-byte buffer, and the result is always 32
        /// bytes.
        /// </summary>
        static private byte[] SaltingPassword(byte[] password, byte[] salt)
        {
            HashAlgorithm hashAlgorithm = new SHA256Managed();

            byte[] salted = new byte[password.Length + salt.Length];

            for (int i = 0; i < password.Length; i++)
            {
                salted[i] = password[i];
            }

            for (int j = 0; j < salt.Length; j++)
            {
                salted[password.Length + j] = salt[j];
            }

            return hashAlgorithm.ComputeHash(salted);
        }
        /// <summary>
        /// Only the presence of the ToastEvents value counts, so any stored content, even 0,
        /// enables toasts. RegistryView.Default makes a 32-bit process read the WOW64 view, unlike
        /// GetWaid, HasWlid and GetMachineID, which ask for Registry64.
        /// </summary>
        private static bool IsToastEventsEnabled()
        {
            string registryPath = ApplicationConstants.AppRegistryRootPath;

            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                {
                    using (RegistryKey appKey = baseKey.OpenSubKey(registryPath))
                    {
                        if (appKey != null)
                        {
                            if (appKey.GetValue(CommonConstants.ToastEvents, null) != null)
                            {
                                return true;
                            }
                            return false;
                        }
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when the entry may be reported. A minimum interval of 0 turns throttling
        /// off, and a null entry is always allowed. When toasts are off in the registry, every
        /// entry is refused. An InstanceId seen before is allowed again only after more than
        /// EventsReportingMinInterval minutes since it was last allowed. A new InstanceId is
        /// recorded and allowed.
        /// </summary>
        public static bool ReportEvent(EventLogEntry eventLogEntry = null)
        {
            long instanceId = 0;

            if (EntitlementController.EventsReportingMinInterval == 0)
            {
                return true;
            }

            if (eventLogEntry != null)
            {
                if (!IsToastEventsEnabled())
                {
                    return false;
                }

                processedEvents = new List<ProcessedEventEntry>();

                instanceId = eventLogEntry.InstanceId;

                // A stored JSON null is replaced by an empty list. Text that does not parse throws
                // out of this method, because nothing here catches it.
                processedEvents = JsonConvert.DeserializeObject<List<ProcessedEventEntry>>(Settings.ToolData.ProcessedEvents) ?? new List<ProcessedEventEntry>();

                if (processedEvents != null)
                {
                    if (processedEvents.Count > 0)
                    {
                        foreach (ProcessedEventEntry entry in processedEvents)
                        {
                            if (instanceId == entry.InstanceId)
                            {
                                DateTime lastReported = entry.LastReported;

                                DateTime now = DateTime.Now;

                                TimeSpan elapsed = now - lastReported;

                                // With an interval of 60 and a last report at 09:00, a repeat at
                                // 10:00:30 gives 60.5 minutes and passes; exactly 60 minutes does
                                // not, because the test is strictly greater.
                                if (elapsed.TotalMinutes > EntitlementController.EventsReportingMinInterval)
                                {
                                    entry.LastReported = now;

                                    string updatedEvents = JsonConvert.SerializeObject(processedEvents);

                                    Settings.ToolData.ProcessedEvents = updatedEvents;

                                    return true;
                                }
                                // The refused sighting is not saved, so the window is always
                                // measured from the last allowed report, not from the last time
                                // the event occurred.
                                return false;
                            }
                        }

                        // An InstanceId not in the history gets a new entry, which is saved before
                        // the event is allowed.
                        ProcessedEventEntry newEntry = new ProcessedEventEntry();

                        newEntry.InstanceId = instanceId;

                        newEntry.LastReported = DateTime.Now;

                        processedEvents.Add(newEntry);

                        string serializedEvents = JsonConvert.SerializeObject(processedEvents);

                        Settings.ToolData.ProcessedEvents = serializedEvents;

                        return true;
                    }
                }

                // Reached only when the stored history is empty; the first entry starts the list.
                ProcessedEventEntry firstEntry = new ProcessedEventEntry();

                firstEntry.InstanceId = instanceId;

                firstEntry.LastReported = DateTime.Now;

                processedEvents.Add(firstEntry);

                string events = JsonConvert.SerializeObject(processedEvents);

                Settings.ToolData.ProcessedEvents = events;
                return true;
            }

            return true;
        }
        /// <summary>
        /// Event overload: an entry that is null or has InstanceId 0 yields an empty request, and
        /// then "" is returned without calling the API.
        /// </summary>
        public static string GetToasterContent(ToasterType toasterType, EventLogEntry eventLogEntry = null, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            string retVal = RequestToaster(toasterType, eventLogEntry, installedProduct);

            return retVal;
        }
        /// <summary>
        /// Event-less overload: always sends a request with LastInstanceId 0.
        /// </summary>
        public static string GetToasterContent(ToasterType toasterType, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            string retVal = RequestToaster(toasterType, installedProduct);

            return retVal;
        }

        /// <summary>
        /// Hours over 1000 store the DontShowToolAgain resource text. Hours from 1 to 1000 store
        /// the tick count of now plus that many hours; that tick string can be read back through
        /// the ticks branch of ConvertToDate. Zero or negative hours store an empty string. The key
        /// is the base property name, then ".", then the tool id.
        /// </summary>
        public static void HideTool(int toolId, int hours, bool isCreditHide)
        {
            DateTime expiry = DateTimeNow;

            string value = "";

            if (hours > 1000)
            {
                value = talnenia.Resources.Resources.Resources.DontShowToolAgain;
            }
            else if (hours > 0)
            {
                expiry = expiry.AddHours(hours);

                value = expiry.Ticks.ToString();
            }

            string propertyName = Settings.UserData.HideToolExpiryDate + "." + toolId.ToString();

            if (isCreditHide)
            {
                propertyName = Settings.UserData.CreditHideToolExpiryDate + "." + toolId.ToString();
            }

            Settings.UserData.SetProperty(value, propertyName);
        }
        /// <summary>
        /// Returns true when a toaster may show now, and then moves the next allowed start forward
        /// by blackoutMinues. With blackout 30, a stored start of 10:00 and now 10:05, it returns
        /// true and stores 10:35. A missing value (MinValue) also allows the toaster. A blackout of
        /// 0 always refuses and pushes the start 4320 minutes, three days, ahead.
        /// </summary>
        public static bool ToasterNextStart(int blackoutMinues)
        {
            if (blackoutMinues != 0)
            {
                DateTime storedStart = Settings.AppData.ToasterNextStartDateTimeString;

                if (storedStart != DateTime.MinValue)
                {
                    DateTime nextStart = storedStart;

                    DateTime now = DateTimeNow;

                    if (now >= nextStart)
                    {
                        Settings.AppData.ToasterNextStartDateTimeString = DateTimeNow.AddMinutes(blackoutMinues);

                        return true;
                    }
                    return false;
                }
                else
                {
                    Settings.AppData.ToasterNextStartDateTimeString = DateTimeNow.AddMinutes(blackoutMinues);

                    return true;
                }
            }
            Settings.AppData.ToasterNextStartDateTimeString = DateTimeNow.AddMinutes(4320);

            return false;
        }
        /// <summary>
        /// An empty request is logged and returned as "" before any encoding or API call, so events
        /// that GetRequest rejects never reach the service.
        /// </summary>
        private static string RequestToaster(ToasterType toasterType, EventLogEntry eventLogEntry = null, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            string response = "";

            string requestStr = GetRequest(toasterType, eventLogEntry, installedProduct);

            if (requestStr.Length == 0)
            {
                Logging.Log("RequestStr.Length == 0 ", Category.Info, Priority.Medium);

                return response;
            }

            string encodedRequest = LockBoxFactoryV3.EncodeString(requestStr);

            lock (toasterLock)
            {
                response = SMCommon.API.GetToaster(encodedRequest);
            }
            return response;
        }

        /// <summary>
        /// Has no empty-request check, because the event-less GetRequest always builds a JSON
        /// object.
        /// </summary>
        private static string RequestToaster(ToasterType toasterType, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            string encodedRequest = LockBoxFactoryV3.EncodeString(GetRequest(toasterType, installedProduct));

            string response = "";

            lock (toasterLock)
            {
                response = SMCommon.API.GetToaster(encodedRequest);
            }
            return response;
        }
        /// <summary>
        /// Returns "" unless an entry with a non-zero InstanceId is given, and logs why. Otherwise
        /// it builds a JSON object from entitlement and settings values plus the toaster type as an
        /// int. AppendEventData then merges in data taken from the event message.
        /// </summary>
        public static string GetRequest(ToasterType toasterType, EventLogEntry eventLogEntry = null, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            string request = "";

            long lastInstanceId = (eventLogEntry != null ? eventLogEntry.InstanceId : 0);

            if (lastInstanceId == 0)
            {
                string reason = "";

                if (eventLogEntry == null)
                {
                    reason = " eventLogEntry == null;";
                }

                Logging.Log("lLastInstanceId==0||eventLogEntry.InstanceId==0" + reason, Category.Info, Priority.Medium);

                return request;
            }

            // JObject.FromObject uses the anonymous property names as the JSON keys, so renaming
            // one of them changes the request the service receives.
            JObject requestObject = JObject.FromObject(new
            {
                ProductId = EntitlementController.ProductId,
                ECommId = EntitlementController.ECommId,
                SerialNumber = EntitlementController.SerialNumber,
                ProductVersion = EntitlementController.ProductVersion,
                Language = Settings.AppData.Language,
                SegmentId = EntitlementController.SegmentId,
                LastInstanceId = lastInstanceId,
                ToasterType = (int)toasterType
            });

            Logging.Log("lLastInstanceId == " + lastInstanceId + " SegmentId ==" + EntitlementController.SegmentId.ToString(), Category.Info, Priority.Medium);

            if (eventLogEntry != null)
            {
                requestObject = AppendEventData(requestObject, eventLogEntry);
            }
            request = requestObject.ToString();

            return request;
        }
        /// <summary>
        /// Sends the same fields as the event overload, with LastInstanceId fixed at 0 and no event
        /// data.
        /// </summary>
        public static string GetRequest(ToasterType toasterType, InstalledProduct installedProduct = InstalledProduct.SystemMechanic)
        {
            long lastInstanceId = 0;

            JObject requestObject = JObject.FromObject(new
            {
                ProductId = EntitlementController.ProductId,
                ECommId = EntitlementController.ECommId,
                SerialNumber = EntitlementController.SerialNumber,
                ProductVersion = EntitlementController.ProductVersion,
                Language = Settings.AppData.Language,
                SegmentId = EntitlementController.SegmentId,
                LastInstanceId = 0L,
                ToasterType = (int)toasterType
            });

            Logging.Log("lLastInstanceId == " + lastInstanceId + " SegmentId ==" + EntitlementController.SegmentId.ToString(), Category.Info, Priority.Medium);

            return requestObject.ToString();
        }

        /// <summary>
        /// Removes every whitespace character, then one trailing period: "Disk is full." becomes
        /// "Diskisfull". A null text throws.
        /// </summary>
        private static string RemoveWhitespace(string text)
        {
            string original = text;

            text = string.Concat(original.Where((x) => !char.IsWhiteSpace(x)));

            if (text.EndsWith("."))
            {
                text = text.Substring(0, text.Length - 1);
            }
            return text;
        }
        /// <summary>
        /// If the message contains a '{'...'}' span longer than 3 characters, its top-level
        /// properties are copied onto the request, and they overwrite any base field with the same
        /// name. For "Text {"a":1} more", start is 5 and end is 12, so {"a":1} is parsed. The span
        /// ends at the first '}', so a nested object cuts it short, and text that JObject.Parse
        /// rejects throws to the caller.
        /// </summary>
        private static JObject AppendEventData(JObject request, EventLogEntry eventLogEntry)
        {
            int start = eventLogEntry.Message.IndexOf('{');

            int end = eventLogEntry.Message.IndexOf('}') + 1;

            if ((start != -1) && (end != -1) && (end - start > 3))
            {
                foreach (KeyValuePair<string, JToken> pair in JObject.Parse(eventLogEntry.Message.Substring(start, end - start)))
                {
                    request[pair.Key] = pair.Value;
                }
                return request;
            }

            // A '}' before the first '{' makes the span negative, so the message falls through to
            // plain-text handling. A blank message is logged and adds nothing.
            if (string.IsNullOrEmpty(eventLogEntry.Message.Trim()))
            {
                Logging.Log("ETOL ERROR", Category.Debug, Priority.Medium);

                return request;
            }

            // A plain-text message becomes a boolean key set to true: "Backup failed." adds
            // "Backupfailed": true.
            string key = RemoveWhitespace(eventLogEntry.Message);

            request[key] = true;

            return request;
        }
        /// <summary>
        /// Encrypts through LockBoxFactory with a string key fixed in code, so every install
        /// produces output that this same key can read.
        /// </summary>
        public static string EncryptString(string requestStr)
        {
            return LockBoxFactory.EncryptStringToString(requestStr, "ENCRYPTION_KEY_PLACEHOLDER");
        }

        /// <summary>
        /// Reads the ProductVersion resource of the app executable; a missing file or any other
        /// failure returns "".
        /// </summary>
        public static string GetCurrentProductVersion()
        {
            string version = "";

            try
            {
                string executablePath = TalneniaFolderPaths.ExecutableFullName;

                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executablePath);

                version = FileVersionInfo.GetVersionInfo(executablePath).ProductVersion;
            }
            catch (Exception)
            {
            }
            return version;
        }
        /// <summary>
        /// Resolves the local host name and keeps only IPv4 addresses. A DNS failure is logged, and
        /// whatever was collected before it is returned.
        /// </summary>
        public static List<string> GetIPAddresses()
        {
            List<string> addresses = new List<string>();

            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());

                foreach (IPAddress address in hostEntry.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        addresses.Add(address.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log(CommonUtil.GetCurrentMethodName(), ex, Category.Exception, Priority.Medium, false);
            }
            return addresses;
        }
        /// <summary>
        /// TimeSpan formatting gives strings such as "-05:00:00" or "01:00:00", with no plus sign
        /// for positive offsets.
        /// </summary>
        public static string GetTimeZone()
        {
            return TimeZone.CurrentTimeZone.GetUtcOffset(DateTimeNow).ToString();
        }

        /// <summary>
        /// The "/" in the custom format is replaced by the date separator of
        /// Controller.DateTimeFormat, so the output need not contain slashes.
        /// </summary>
        public static string GetDateString(string anyCultureDate)
        {
            return Utils.ConvertToDate(anyCultureDate).ToString("yyyy/MM/dd", Controller.DateTimeFormat);
        }

        public static string GetDateAndTimeString(string anyCultureDate)
        {
            DateTime date = Utils.ConvertToDate(anyCultureDate);

            return date.ToString("yyyy/MM/dd HH:mm:ss", Controller.DateTimeFormat);
        }

        public static string GetDateAndTimeString(DateTime anyCultureDate)
        {
            return anyCultureDate.ToString("yyyy/MM/dd HH:mm:ss", Controller.DateTimeFormat);
        }

        /// <summary>
        /// Tries parsers in this order: current culture, raw ticks, exact "yyyy-MM-dd",
        /// Controller.DateTimeFormat, then en-US. Only null or empty input returns the current
        /// time. A string no parser accepts returns DateTime.MinValue, because each failed TryParse
        /// resets the result. Ticks are used only for digit strings longer than 10 characters, such
        /// as the 18-digit values written by HideTool. Ticks outside DateTime's range throw inside
        /// the try, which also leaves MinValue.
        /// </summary>
        public static DateTime ConvertToDate(string dateStr)
        {
            DateTime result = DateTime.Now;

            if (string.IsNullOrEmpty(dateStr))
            {
                return result;
            }

            try
            {
                if (!DateTime.TryParse(dateStr, out result))
                {
                    long ticks = 0L;

                    if (dateStr.Length > 10 && long.TryParse(dateStr, out ticks))
                    {
                        result = new DateTime(ticks);
                    }
                    else if (!DateTime.TryParseExact(dateStr, "yyyy-MM-dd", Controller.DateTimeFormat, DateTimeStyles.None, out result))
                    {
                        if (!DateTime.TryParse(dateStr, Controller.DateTimeFormat, DateTimeStyles.None, out result))
                        {
                            DateTime.TryParse(dateStr, new CultureInfo("en-US"), DateTimeStyles.None, out result);
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Serializes with Json.NET and passes the text to the string overload; serialization
        /// errors are logged, not thrown.
        /// </summary>
        public static void SaveJSONToFile(string fileName, object contentObj)
        {
            try
            {
                string json = JsonConvert.SerializeObject(contentObj);

                if (!string.IsNullOrEmpty(json))
                {
                    SaveJSONToFile(fileName, json);
                }
                else
                {
                    Logging.Log("JsonConvert.SerializeObject(contentObj", Category.Info, Priority.Medium);
                }
            }
            catch (Exception ex)
            {
                Logging.Log("Error in SaveJSONToFile", ex, Category.Exception, Priority.Medium, false);
            }
        }

        /// <summary>
        /// Compresses the text with StringCompressor and overwrites the file. An empty file name or
        /// empty content writes nothing and logs nothing. Write errors are logged and swallowed, so
        /// callers cannot tell whether the save worked.
        /// </summary>
        public static void SaveJSONToFile(string fileName, string content)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        string compressed = StringCompressor.Compress(content);

                        if (!string.IsNullOrEmpty(compressed))
                        {
                            lock (fileLock)
                            {
                                File.WriteAllText(fileName, compressed);
                            }
                        }
                        else
                        {
                            Logging.Log("SaveJSONToFile compressedString is empty " + fileName, Category.Info, Priority.Medium);

                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.Log("Error in SaveJSONToFile" + fileName, ex, Category.Exception, Priority.Medium, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "*" when the app key is missing and null when the key exists without a waid
        /// value. A stored value that is not a string throws InvalidCastException to the caller.
        /// </summary>
        internal static string GetWaid()
        {
            string waid = "*";

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey appKey = baseKey.OpenSubKey(ApplicationConstants.AppRegistryRootPath, false))
                {
                    if (appKey != null)
                    {
                        waid = (string)appKey.GetValue("waid");
                    }
                }
            }
            return waid;
        }

        /// <summary>
        /// Only checks whether a wlid value exists under the app key in the 64-bit view; its
        /// content is never read.
        /// </summary>
        internal static bool HasWlid()
        {
            bool hasValue = false;

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey appKey = baseKey.OpenSubKey(ApplicationConstants.AppRegistryRootPath, false))
                {
                    hasValue = (appKey != null) && (appKey.GetValue("wlid") != null);
                }
            }
            return hasValue;
        }

        /// <summary>
        /// Posts the data and waits for the answer; "" when the post fails.
        /// </summary>
        public static string PostToURL(string url, string data, string contentType)
        {
            // Blocks the calling thread until PostRequest finishes on a thread-pool thread; an
            // exception reaches the caller wrapped in AggregateException.
            return System.Threading.Tasks.Task.Run(() => CommLayer.PostRequest(url, data, contentType)).Result;
        }

        /// <summary>
        /// Returns the decompressed text. A missing file, an empty file or any read or decompress
        /// error returns null, and missing files and errors are logged.
        /// </summary>
        public static string ReadJSONFromFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    lock (fileLock)
                    {
                        string content = File.ReadAllText(fileName);

                        if (!string.IsNullOrEmpty(content))
                        {
                            return StringCompressor.Decompress(content);
                        }
                    }
                }
                else
                {
                    Logging.Log("ReadJSONFromFile, File does not exist, " + fileName, Category.Info, Priority.Medium);
                }
            }
            catch (Exception ex)
            {
                Logging.Log("Error in ReadJSONFromFile" + fileName, ex, Category.Exception, Priority.Medium, false);
            }
            return null;
        }
        /// <summary>
        /// TimeSpan.Days counts only whole days, so a date 3 days and 23 hours ago is still within
        /// a range of 3; any future date gives a negative count and always passes.
        /// </summary>
        public static bool IsDateWithinRange(DateTime date, int daysRange)
        {
            return (DateTime.Now - date).Days <= daysRange;
        }

        /// <summary>
        /// Returns "" for null and for sizes below 1, since no unit matches them. 1536 first
        /// matches KiloByte at index 4 and becomes 1.5 with that label. Values from 2 to 1023 match
        /// the entry 2 and are shown unscaled with the label at index 5. The number is formatted in
        /// the current culture.
        /// </summary>
        public static string FormatBytes(long? size)
        {
            string formatted = "";

            if (!size.HasValue)
            {
                return formatted;
            }

            for (int unitIndex = 0; unitIndex < byteUnits.Length; unitIndex++)
            {
                if (size.Value >= byteUnits[unitIndex])
                {
                    // Dividing only by units of a kilobyte or more keeps the 2 and 1 entries from
                    // halving small sizes.
                    double value = Math.Round((double)size.Value / (double)(byteUnits[unitIndex] >= KiloByte ? byteUnits[unitIndex] : 1L), 2);

                    formatted = string.Format("{0} {1}", value, talnenia.Resources.ResourceUtil.ByteStringFormats[unitIndex]);

                    return formatted;
                }
            }
            return formatted;
        }
        /// <summary>
        /// Returns false for any exception, including a service that does not exist, whose Status
        /// lookup throws.
        /// </summary>
        public static bool IsServiceRunning(string serviceName)
        {
            bool isRunning = false;

            try
            {
                using ServiceController service = new ServiceController(serviceName);

                if (service != null)
                {
                    isRunning = service.Status.Equals(ServiceControllerStatus.Running);
                }
            }
            catch
            {
            }
            return isRunning;
        }

        /// <summary>
        /// Each hardware component is added in its own try, so an unreadable component is skipped,
        /// not fatal; the resulting ID therefore changes when the set of readable components
        /// changes. The DeviceID registry value is included only if the app key exists in the
        /// 64-bit view and holds that value. The components are hashed with SHA-256 and encoded as
        /// Base64.
        /// </summary>
        public static string GetDeviceID()
        {
            DeviceIdBuilder builder = new DeviceIdBuilder();

            string deviceId = null;

            string valueName = "DeviceID";

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey appKey = baseKey.OpenSubKey(ApplicationConstants.AppRegistryRootPath, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    builder = new DeviceIdBuilder();

                    try
                    {
                        builder.AddProcessorId();
                    }
                    catch
                    {
                    }
                    try
                    {
                        builder.AddMotherboardSerialNumber();
                    }
                    catch
                    {
                    }
                    try
                    {
                        builder.AddSystemDriveSerialNumber();
                    }
                    catch
                    {
                    }
                    try
                    {
                        builder.AddSystemUUID();
                    }
                    catch
                    {
                    }
                    if (appKey != null)
                    {
                        if (appKey.GetValue(valueName) != null)
                        {
                            builder = builder.AddRegistryValue("HKLM", ApplicationConstants.AppRegistryRootPath, valueName);
                        }
                    }
                    deviceId = builder.UseFormatter(new HashDeviceIdFormatter(() => SHA256.Create(), new Base64ByteArrayEncoder())).ToString();
                }
            }
            return deviceId;
        }

        /// <summary>
        /// Returns the ID cached as the key's unnamed value, encrypted with DPAPI under machine
        /// scope, so any account on the machine can decrypt it. If reading or decrypting fails,
        /// including a missing value or a missing key, it falls back to GetDeviceID. With
        /// CreateRegValue, that fallback is also encrypted and stored, both as the unnamed value
        /// and as a plain MachineID string; storage errors are ignored. An error while opening or
        /// creating the key returns "".
        /// </summary>
        public static string GetMachineID(bool CreateRegValue = true)
        {
            byte[] entropyPlaceholder = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

            byte[] protectedBytes;

            string machineId = String.Empty;

            try
            {
                if (CreateRegValue)
                {
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (RegistryKey appKey = baseKey.CreateSubKey(ApplicationConstants.AppRegistryRootPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            try
                            {
                                protectedBytes = (byte[])appKey.GetValue(null);

                                byte[] plainBytes = ProtectedData.Unprotect(protectedBytes, entropyPlaceholder, DataProtectionScope.LocalMachine);

                                machineId = Encoding.UTF8.GetString(plainBytes);
                            }
                            catch
                            {
                                machineId = GetDeviceID();

                                try
                                {
                                    // Caching the first result keeps the ID stable later, even if
                                    // some hardware components become unreadable and GetDeviceID
                                    // would give a different hash.
                                    protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(machineId), entropyPlaceholder, DataProtectionScope.LocalMachine);

                                    appKey.SetValue(null, protectedBytes, RegistryValueKind.Binary);

                                    appKey.SetValue("MachineID", machineId, RegistryValueKind.String);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                else
                {
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (RegistryKey appKey = baseKey.OpenSubKey(ApplicationConstants.AppRegistryRootPath, false))
                        {
                            try
                            {
                                // When the key is absent, appKey is null, and the resulting
                                // exception is caught below, which turns into the GetDeviceID
                                // fallback.
                                protectedBytes = (byte[])appKey.GetValue(null);

                                byte[] plainBytes = ProtectedData.Unprotect(protectedBytes, entropyPlaceholder, DataProtectionScope.LocalMachine);

                                machineId = Encoding.UTF8.GetString(plainBytes);
                            }
                            catch
                            {
                                machineId = GetDeviceID();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return machineId;
        }
        private static bool IsActiveSyncRunning()
        {
            // GetProcessesByName expects a name without ".exe", so the extension is stripped from
            // the configured executable name.
            return (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(TalneniaFolderPaths.ActiveSyncExecutableName)).Count() > 0);
        }
        /// <summary>
        /// Checks whether the current token is in the Administrators role; with UAC, an unelevated
        /// administrator token reports false.
        /// </summary>
        public static bool IsProcessElevated
        {
            get
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();

                return identity != null && new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        /// <summary>
        /// Json.NET builds entries through the parameterless constructor. Property names are the
        /// keys stored in ProcessedEvents, so renaming one makes existing history unreadable.
        /// </summary>
        private class ProcessedEventEntry
        {
            public ProcessedEventEntry()
            {
            }

            public long InstanceId { get; set; }

            public DateTime LastReported { get; set; }
        }

        public static class SystemInfo
        {
            /// <summary>
            /// Builds a JSON property, optionally named differently from the WMI source property;
            /// an empty sourceName reuses propertyName. Any WMI property the object lacks, or that
            /// fails to read, becomes a JSON null instead of an error.
            /// </summary>
            private static JProperty CreateProperty(string propertyName, ManagementObject managementObject, string sourceName = "")
            {
                if (sourceName == "")
                {
                    sourceName = propertyName;
                }

                try
                {
                    return new JProperty(propertyName, managementObject[sourceName]);
                }
                catch
                {
                    return new JProperty(propertyName, null);
                }
            }
            /// <summary>
            /// One JSON object per processor. A query failure is swallowed, so the array may be
            /// partial or empty.
            /// </summary>
            public static JArray GetCPUInfo()
            {
                JArray result = new JArray();

                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");

                    foreach (ManagementObject processor in searcher.Get())
                    {
                        JObject item = new JObject();

                        item.Add(CreateProperty("Name", processor, ""));

                        item.Add(CreateProperty("NumberOfCores", processor, ""));

                        item.Add(CreateProperty("ProcessorId", processor, ""));

                        result.Add(item);
                    }
                }
                catch
                {
                }
                return result;
            }
            /// <summary>
            /// Only controllers that report a VideoProcessor are listed; errors leave a partial or
            /// empty array.
            /// </summary>
            public static JArray GetVideoInfo()
            {
                JArray result = new JArray();

                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController WHERE (VideoProcessor IS NOT NULL)");

                    foreach (ManagementObject controller in searcher.Get())
                    {
                        JObject item = new JObject();

                        item.Add(CreateProperty("Name", controller, ""));

                        item.Add(CreateProperty("Status", controller, ""));

                        item.Add(CreateProperty("CurrentRefreshRate", controller, ""));

                        item.Add(CreateProperty("CurrentHorizontalResolution", controller, ""));

                        item.Add(CreateProperty("CurrentVerticalResolution", controller, "CurrentVerticalResolution"));

                        item.Add(CreateProperty("AdapterDACType", controller, "AdapterDACType"));

                        result.Add(item);
                    }
                }
                catch
                {
                }
                return result;
            }
            /// <summary>
            /// Each drive's Model is reported under the key "Name". Errors leave a partial or empty
            /// array.
            /// </summary>
            public static JArray GetDiskInfo()
            {
                JArray result = new JArray();

                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

                    foreach (ManagementObject disk in searcher.Get())
                    {
                        JObject item = new JObject();

                        item.Add(CreateProperty("Name", disk, "Model"));

                        item.Add(CreateProperty("Size", disk, ""));

                        item.Add(CreateProperty("MediaType", disk, ""));

                        item.Add(CreateProperty("InterfaceType", disk, ""));

                        result.Add(item);
                    }
                }
                catch
                {
                }
                return result;
            }
            /// <summary>
            /// Only valid assessments, WinSATAssessmentState 1, are used. Unboxing to uint needs a uint32
            /// value. The query itself is not guarded, so WMI failures propagate. If more instances
            /// match, JObject.Add throws on the repeated key and the first instance's values stay.
            /// </summary>
            public static JObject GetWEIInfo()
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("Select * from Win32_WinSAT"));

                ManagementObjectCollection results = searcher.Get();

                JObject result = new JObject();

                foreach (ManagementObject assessment in results)
                {
                    try
                    {
                        if (((uint)CreateProperty("WinSATAssessmentState", assessment, "").Value) == 1)
                        {
                            result.Add(CreateProperty("CPUScore", assessment, ""));

                            result.Add(CreateProperty("D3DScore", assessment, "D3DScore"));

                            result.Add(CreateProperty("DiskScore", assessment, ""));

                            result.Add(CreateProperty("GraphicsScore", assessment, ""));

                            result.Add(CreateProperty("MemoryScore", assessment, ""));

                            result.Add(CreateProperty("WEIversion", assessment, "WEIversion"));
                        }
                    }
                    catch
                    {
                    }
                }
                return result;
            }
            /// <summary>
            /// The query is not guarded, so WMI failures propagate. With more than one BIOS
            /// instance, the first repeated key throws and is swallowed, so the first instance's
            /// values stay.
            /// </summary>
            public static JObject GetBIOSInfo()
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("Select * From Win32_BIOS"));

                ManagementObjectCollection results = searcher.Get();

                JObject result = new JObject();

                foreach (ManagementObject bios in results)
                {
                    try
                    {
                        result.Add(CreateProperty("Name", bios, ""));

                        result.Add(CreateProperty("SerialNumber", bios, ""));

                        result.Add(CreateProperty("SMBIOSBIOSVersion", bios, ""));

                        result.Add(CreateProperty("ReleaseDate", bios, ""));
                    }
                    catch
                    {
                    }
                }
                return result;
            }
            /// <summary>
            /// Several keys are renamed from their WMI sources, such as machineName from CSName and
            /// os64Bit from OSArchitecture. Properties Win32_OperatingSystem does not have come out
            /// as nulls through CreateProperty, and a repeated instance is dropped, as in
            /// GetBIOSInfo.
            /// </summary>
            public static JObject GetOSInfo()
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("Select * From Win32_OperatingSystem"));

                ManagementObjectCollection results = searcher.Get();

                JObject result = new JObject();

                foreach (ManagementObject os in results)
                {
                    try
                    {
                        result.Add(CreateProperty("machineName", os, "CSName"));

                        result.Add(CreateProperty("SMBIOSBIOSVersion", os, ""));

                        result.Add(CreateProperty("dwmajorVersion", os, ""));

                        result.Add(CreateProperty("Name", os, ""));

                        result.Add(CreateProperty("OSLanguage", os, ""));

                        result.Add(CreateProperty("os64Bit", os, "OSArchitecture"));

                        result.Add(CreateProperty("PAEEnabled", os, ""));

                        result.Add(CreateProperty("SystemDrive", os, ""));

                        result.Add(CreateProperty("SystemDirectory", os, ""));

                        result.Add(CreateProperty("WindowsDirectory", os, ""));

                        result.Add(CreateProperty("TotalVisibleMemory", os, ""));
                    }
                    catch
                    {
                    }
                }
                return result;
            }
        }
    }
}
