/*
 * Records install and license-activation outcomes in two lazily created event objects and sends
 * each one as a telemetry event through SMCommon.Telemetry.Active. Callers fill in the properties
 * of installEvent or activationEvent first. Each send method checks IsValueCreated, so an event
 * that was never accessed is skipped. The install path also adds hardware and OS details gathered
 * by CaptureEnvironmetConfig. Failures are logged and never rethrown, and only SendTelemetryData
 * reports them to its caller, by returning false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace talnenia.Controller
{
    public static class TelemetryController
    {
        /// <summary>
        /// The Lazy wrapper lets the send methods tell whether any caller touched an event, because
        /// the instance exists only after the first read of its property. The default Lazy
        /// constructor creates the value once, even when several threads read it.
        /// </summary>
        private static Lazy<InstallEvent> _installEvent = new Lazy<InstallEvent>();
        private static Lazy<ActivationEvent> _activationEvent = new Lazy<ActivationEvent>();


        /// <summary>
        /// Any read of this property creates the event, even a read with no later writes, so
        /// SendTelemetryData will then send it.
        /// </summary>
        public static InstallEvent installEvent
        {
            get { return _installEvent.Value; }
        }

        public static ActivationEvent activationEvent
        {
            get { return _activationEvent.Value; }
        }

        // Shared
        public class ActivationEvent
        {
            public ActivationEvent() { }
            public ActivationResult ActivationResult { get; set; }
            public EntitlementDefinitions.Entitlements.EntitlementErrorCode? ErrorCode { get; set; }
            public int? CancelPoint { get; set; }
            public string ProductName { get; set; }
            public string SerialNumber { get; set; }
            public string Email { get; set; }
            public bool GDPRInternal { get; set; }
            public bool GDPRExternal { get; set; }
        }

        // Shared
        public class InstallEvent
        {
            public InstallEvent() { }

            public string DownloadSource { get; set; }
            public Guid EcommID { get; set; }
            public Guid ProductID { get; set; }
            public string InstallLocation { get; set; }
            public InstallType InstallType { get; set; }
            public InstallResult InstallResult { get; set; }
            public int? CancelPoint { get; set; }
            public string Version { get; set; }
            public string VersionFrom { get; set; }
            public string InstallLang { get; set; }
            public string Message { get; set; }
            public string SerialNumber { get; set; }
            public string Source { get; set; }
            public string SessionID { get; set; }
            public string Vwo { get; set; }
        }

        /// <summary>
        /// Builds activation properties and a success measure from activationEvent and
        /// EntitlementController, then tracks and flushes them. It does nothing when
        /// activationEvent was never accessed.
        /// </summary>
        public static void SendActivationTelemetryData()
        {
            var properties = new Dictionary<string, string>();
            var measures = new Dictionary<string, double>();

            // Stays Freemium unless the license state matches one of the cases below.
            var activationType = ActivationType.Freemium;
            var licenseState = EntitlementController.LicenseState;

            

            try
            {
                if (_activationEvent.IsValueCreated)
                {
                    switch (licenseState)
                    {
                        // Active and Expired licenses count as a Service activation, and Trial and
                        // ExpiredTrial count as a Trial activation. Any other state keeps
                        // Freemium.
                        case var a when a.In(new[] { LicenseState.Active, LicenseState.Expired }):
                            activationType = ActivationType.Service;
                            break;

                        case var a when a.In(new[] { LicenseState.Trial, LicenseState.ExpiredTrial }):
                            activationType = ActivationType.Trial;
                            break;
                    }

                    // 활성화 성공/실패
                    switch (activationEvent.ErrorCode)
                    {
                        // Only Success adds a measure. For example, a Trial license with Success
                        // sends measures["success-trial"] = 1. Any other code, or a null code,
                        // sends the event with an empty measures dictionary.
                        case EntitlementDefinitions.Entitlements.EntitlementErrorCode.Success:
                            if (activationType == ActivationType.Service)
                                measures["success-service"] = 1;

                            if (activationType == ActivationType.Trial)
                                measures["success-trial"] = 1;

                            if (activationType == ActivationType.Freemium)
                                measures["success-freemium"] = 1;
                            break;

                    }
                    // Telemetry에 제품 ID를 넣을 때 ECommID, ProductID중에 어떤 값을 우선할 지 명확하지 않아 EntitlementController에서 돌려줄 ProductID로 대체 
                    properties["ActivationType"] = activationType.ToString();
                    properties["SerialNumber"] = activationEvent.SerialNumber;
                    properties["Email"] = activationEvent.Email;
                    properties["ProductID"] = EntitlementController.ProductId;
                    properties["EcommID"] = EntitlementController.ECommId;
                    // A null ErrorCode becomes an empty string here, because Nullable<T>.ToString
                    // returns "" when it has no value.
                    properties["ErrorCode"] = activationEvent.ErrorCode.ToString();

                    SMCommon.Telemetry.Active.TrackEvent("eset-ActivationDist-activation-result", properties, measures);

                    // Flushing right after tracking pushes the event out now instead of leaving it
                    // buffered.
                    SMCommon.Telemetry.Active.Flush();
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, so the caller cannot tell whether the activation
                // event was sent.
                Common.Logging.Log(e);
            }
        }

        /// <summary>
        /// Returns true when no install event was created or when sending succeeded. It returns
        /// false only when an exception was thrown while building or sending the event.
        /// </summary>
        public static bool SendTelemetryData()
        {
            // Telemetry-Install 데이터 전송 - 이벤트가 발생한 경우에만 전송
            if (_installEvent.IsValueCreated)
            {
                try
                {
                    var properties = new Dictionary<string, string>();
                    var measures = new Dictionary<string, double>();

                    // measures
                    switch (installEvent.InstallResult)
                    {
                        // A successful Update adds both "success-update" and the "version-from"
                        // property. A failed result sends the properties without any measure.
                        case InstallResult.Success:

                            if (installEvent.InstallType == InstallType.Install)
                                measures["success-install"] = 1;

                            if (installEvent.InstallType == InstallType.Update)
                            {
                                measures["success-update"] = 1;
                                properties["version-from"] = installEvent.VersionFrom;
                            }

                            if (installEvent.InstallType == InstallType.Uninstall)
                                measures["success-uninstall"] = 1;
                            break;


                    }

                    properties["install-type"] = installEvent.InstallType.ToString();
                    properties["InstallResult"] = installEvent.InstallResult.ToString();
                    properties["ProductID"] = installEvent.ProductID.ToString();
                    properties["EcommID"] = installEvent.EcommID.ToString();
                    properties["install-location"] = installEvent.InstallLocation;
                    properties["InstallLang"] = installEvent.InstallLang;
                    properties["SerialNumber"] = installEvent.SerialNumber;
                    properties["Source"] = installEvent.Source;

                    // Set version number to telemetry
                    SMCommon.Telemetry.Active.Context.Component.Version = installEvent.Version;

                    // Capture Environment Information
                    CaptureEnvironmetConfig(properties);
                    
                    SMCommon.Telemetry.Active.TrackEvent("eset-install-result", properties, measures);
                    System.Diagnostics.Trace.WriteLine("----------After TrackEvent. after CaptureEnvironmetConfig-------");

                    SMCommon.Telemetry.Active.Flush();

                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message + "- error in Telemetry data capture in TelemetryController.SendTelemetryData()");
                    Common.Logging.Log(ex);
                    // Besides logging, the exception itself is also reported through telemetry
                    // before false is returned.
                    SMCommon.Telemetry.Active.TrackException(ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds environment details to the caller's dictionary, overwriting any existing keys. Some
        /// values are serialized as JSON and others are read from dynamic objects.
        /// </summary>
        public static void CaptureEnvironmetConfig(Dictionary<string, string> properties)
        {
            try
            {
                // cpu info
                var cpu = Utils.SystemInfo.GetCPUInfo();
                
                // videocard info
                var videoCards = Utils.SystemInfo.GetVideoInfo();

                // diskinfo
                var disk = Utils.SystemInfo.GetDiskInfo();

                // winsprinfo
                dynamic weiInfo = Utils.SystemInfo.GetWEIInfo();

                // BIOS info
                dynamic biosInfo = Utils.SystemInfo.GetBIOSInfo();

                // OS Version
                dynamic osInfo = Utils.SystemInfo.GetOSInfo();
                
                // The CPU, video card and disk objects are stored as indented JSON strings.
                properties["INFO_CPU"] = Newtonsoft.Json.JsonConvert.SerializeObject(cpu, Newtonsoft.Json.Formatting.Indented);
                properties["INFO_VIDEOCARD"] = Newtonsoft.Json.JsonConvert.SerializeObject(videoCards, Newtonsoft.Json.Formatting.Indented);
                properties["INFO_DISK"] = Newtonsoft.Json.JsonConvert.SerializeObject(disk, Newtonsoft.Json.Formatting.Indented);

                // Name is cast to string explicitly, while the other dynamic values rely on
                // run-time conversion when they are assigned to the string indexer.
                properties["Name"] = (string)osInfo.Name;
                properties["BIOSVersion"] = weiInfo.BIOSVersion;
                properties["WinSPR"] = weiInfo.WinSPR;
                properties["CPUScore"] = weiInfo.CPUScore;
                properties["MemoryScore"] = weiInfo.MemoryScore;
                properties["GraphicsScore"] = weiInfo.GraphicsScore;
                properties["DiskScore"] = weiInfo.DiskScore;
                properties["INFO_OS_NAME"] = osInfo.Caption;
                properties["INFO_BIOSINFO_MANUFACTURER"] = biosInfo.Manufacturer;
                properties["INFO_OS_VERSION"] = osInfo.Version;
                properties["INFO_OS_MANUFACTURER"] = osInfo.Manufacturer;
                properties["INFO_OS_ARCHITECTURE"] = osInfo.OSArchitecture;
                properties["INFO_OS_LANGUAGE"] = osInfo.OSLanguage;


                // User Environment
                properties["ui-culture"] = System.Threading.Thread.CurrentThread.CurrentCulture.Name; // OS MUI 사용 언어
                // "ui-culture" holds CurrentCulture and "thread-ui-culture" holds
                // CurrentUICulture, so keep that mapping in mind when reading the data.
                properties["thread-ui-culture"] = System.Threading.Thread.CurrentThread.CurrentUICulture.Name; // OS 사용자 계산 언어 설정

                properties["INFO_OS_BUILD"] = osInfo.BuildNumber;
                
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message + "- error in Telemetry data capture in TelemetryController.CaptureEnvironmetConfig((Dictionary<string,string>) properties)");
                // The error is logged at Debug category and not rethrown.
                Common.Logging.Log(ex, Microsoft.Practices.Prism.Logging.Category.Debug);
            }
        }

    }
}
