/*
 * Defines the feature keys, error codes and component states that products carry, and the
 * Entitlement entry that pairs a feature with its value. Json.NET reads each entry with its Key as
 * a name and its Data as whatever JSON gave, then calls OnDeserialized. That method converts Data
 * to the type DataTypes lists for the feature, or to bool when the feature is not listed.
 * Product.GetFeatureValue reads Data with a type test, so this conversion is what lets numbers,
 * lists and enums come back as the types asked for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace talnenia.EntitlementDefinitions.Entitlements
{
    /// <summary>
    /// The features an entitlement entry can switch or set. Each entry's Data holds a bool unless
    /// Entitlement.DataTypes names another type.
    /// </summary>
    public enum EntitlementFeatureType
    {
        /// <summary>
        /// Entitlement.Key is read and written by name, so kept entries depend on these members'
        /// names, not their order.
        /// </summary>
        FeatureOneTimeRecommendationSMUD,
        FeatureRecommendationBP,
        FeatureRecommendationPG,
        FeatureRecommendationSS,
        Feature_ActivationUrlBP,
        Feature_ActiveCare,
        Feature_AppPrioritizerThreshold,
        Feature_BackupAndRestore,
        Feature_CheckForSerialNumber,
        Feature_ConfigureSystemRestore,
        Feature_DailyRTToasterDisplayLimit,
        Feature_DashboardHintType,
        Feature_DeepCleanUIDelay,
        Feature_DefaultTheme,
        Feature_DisplayHints,
        Feature_DriveScrubber,
        Feature_EmailSerialActivation,
        Feature_EnableMyCleanID,
        Feature_EnableRTT,
        Feature_EnableTelemetry,
        Feature_EnableUAD,
        Feature_EntitlementTimeToLive,
        Feature_EventsReportingMinInterval,
        Feature_FileDedup,
        Feature_GMDUpdatesAvailableHintId,
        Feature_InstallOnAnotherComputer,
        Feature_InternetJunkFileHintId,
        Feature_InternetJunkFileThreshold,
        Feature_InternetSecurity,
        Feature_IsForceUpdate,
        Feature_LanguageSelector,
        Feature_LowDiskSpaceHintId,
        Feature_MaxTelemetryItemsPerSecond,
        Feature_MemoryUsageCheckDelay,
        Feature_MemoryUseThreshold,
        Feature_MinutesBetweenToasterEventDisplays,
        Feature_NetBooster,
        Feature_OfferChrome,
        Feature_OfferTrial,
        Feature_PrivacyShield,
        Feature_PrivateSearch,
        Feature_Registry,
        Feature_Reports,
        Feature_RunOnStart,
        Feature_SMFreeLastScanHintId,
        Feature_SMFreeUpgradeHintId,
        Feature_SMRestartFromTrayTimeout,
        Feature_SearchRecover,
        Feature_SendBugReport,
        Feature_ServicePageCountries,
        Feature_ServicePageCustomerTelephone,
        Feature_SmartAppPrioritizerThreshold,
        Feature_SmartScanBreachIntervalDays,
        Feature_SmartScanToasterFrequency,
        Feature_SmartScanVPNIntervalDays,
        Feature_SysEventFreedCPUUsage,
        Feature_SysEventFreedMoreCPUUsage,
        Feature_SysEventHighAppCPUUsage,
        Feature_SysEventHighCPUUsage,
        Feature_SysEventJoinNetworkEventHintId,
        Feature_SysEventLowMemHintId,
        Feature_SysEventNetworkEventHintId,
        Feature_SystemMemoryHintId,
        Feature_TelemetrySamplingTypes,
        Feature_ToasterDisplaySeconds,
        Feature_ToasterEnabled,
        Feature_ToasterEventDefinitions,
        Feature_ToasterHintType,
        Feature_ToolBoxClean,
        Feature_ToolBoxManage,
        Feature_ToolBoxProtect,
        Feature_ToolBoxRecover,
        Feature_ToolBoxSCP,
        Feature_ToolBoxSpeedUp,
        Feature_UserBreachFoundHintId,
        Feature_VPNNotInstalledHintId,
        Feature_WindowsJunkFileHintId,
        Feature_WindowsJunkfileThreshold,
        /// <summary>
        /// These last two have no Feature_ prefix but are handled like the rest:
        /// FullDefinitionsUsage is not in DataTypes and is read as a bool, while
        /// SM_UpdateCheckInterval is read as an int.
        /// </summary>
        FullDefinitionsUsage,
        SM_UpdateCheckInterval
    }

    /// <summary>
    /// None is 0: a reply that names no error is a success.
    /// </summary>
    public enum EntitlementErrorCode
    {
        /// <summary>
        /// As the first member it is the default, so a missing error field leaves None; Success is
        /// a separate value from None.
        /// </summary>
        None,
        Success,
        LicenseSerialAlreadyExists,
        InternetConnectionFailed,
        UnknownServiceError,
        InvalidLicense,
        LicenseExpired
    }

    public enum ComponentState
    {
        /// <summary>
        /// Full is the default value, and is what Product gives its own component when Components
        /// does not name it.
        /// </summary>
        Full,
        Trial,
        Free,
        /// <summary>
        /// Hide is what Product gives any other unnamed component, and it is the state
        /// GetProductForComponent passes over.
        /// </summary>
        Hide
    }

    /// <summary>
    /// One feature entry of a product. JSON gives numbers as long and lists as arrays, so after
    /// reading, Data is turned into the type its feature is read as, and GetFeatureValue can
    /// unbox it.
    /// </summary>
    public class Entitlement
    {
        /// <summary>
        /// Read and written as the feature name; a name missing from the enum makes reading fail
        /// with a JsonException.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EntitlementFeatureType Key { get; set; }

        /// <summary>
        /// Holds whatever JSON gave until OnDeserialized runs; after a successful conversion it is
        /// a bool, int, long, string, List&lt;string&gt; or ToasterType.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Any feature not listed here is converted to bool; for example, Feature_EnableTelemetry
        /// is absent and so is read as a bool. The two junk-file thresholds are long, while the
        /// other numeric entries are int.
        /// </summary>
        private static readonly Dictionary<EntitlementFeatureType, Type> DataTypes = new Dictionary<EntitlementFeatureType, Type>
        {
            { EntitlementFeatureType.Feature_ActivationUrlBP, typeof(string) },
            { EntitlementFeatureType.Feature_AppPrioritizerThreshold, typeof(int) },
            { EntitlementFeatureType.Feature_DailyRTToasterDisplayLimit, typeof(int) },
            { EntitlementFeatureType.Feature_DashboardHintType, typeof(talnenia.Common.ToasterType) },
            { EntitlementFeatureType.Feature_DeepCleanUIDelay, typeof(int) },
            { EntitlementFeatureType.Feature_DefaultTheme, typeof(string) },
            { EntitlementFeatureType.Feature_EntitlementTimeToLive, typeof(int) },
            { EntitlementFeatureType.Feature_EventsReportingMinInterval, typeof(int) },
            { EntitlementFeatureType.Feature_GMDUpdatesAvailableHintId, typeof(string) },
            { EntitlementFeatureType.Feature_InternetJunkFileHintId, typeof(string) },
            { EntitlementFeatureType.Feature_InternetJunkFileThreshold, typeof(long) },
            { EntitlementFeatureType.Feature_LowDiskSpaceHintId, typeof(string) },
            { EntitlementFeatureType.Feature_MaxTelemetryItemsPerSecond, typeof(int) },
            { EntitlementFeatureType.Feature_MemoryUsageCheckDelay, typeof(int) },
            { EntitlementFeatureType.Feature_MemoryUseThreshold, typeof(int) },
            { EntitlementFeatureType.Feature_MinutesBetweenToasterEventDisplays, typeof(int) },
            { EntitlementFeatureType.Feature_SMFreeLastScanHintId, typeof(string) },
            { EntitlementFeatureType.Feature_SMFreeUpgradeHintId, typeof(string) },
            { EntitlementFeatureType.Feature_SMRestartFromTrayTimeout, typeof(int) },
            { EntitlementFeatureType.Feature_ServicePageCountries, typeof(List<string>) },
            { EntitlementFeatureType.Feature_ServicePageCustomerTelephone, typeof(string) },
            { EntitlementFeatureType.Feature_SmartScanBreachIntervalDays, typeof(int) },
            { EntitlementFeatureType.Feature_SmartScanToasterFrequency, typeof(int) },
            { EntitlementFeatureType.Feature_SmartScanVPNIntervalDays, typeof(int) },
            { EntitlementFeatureType.Feature_SysEventFreedCPUUsage, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventFreedMoreCPUUsage, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventHighAppCPUUsage, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventHighCPUUsage, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventJoinNetworkEventHintId, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventLowMemHintId, typeof(string) },
            { EntitlementFeatureType.Feature_SysEventNetworkEventHintId, typeof(string) },
            { EntitlementFeatureType.Feature_SystemMemoryHintId, typeof(string) },
            { EntitlementFeatureType.Feature_TelemetrySamplingTypes, typeof(string) },
            { EntitlementFeatureType.Feature_ToasterDisplaySeconds, typeof(int) },
            { EntitlementFeatureType.Feature_ToasterEventDefinitions, typeof(string) },
            { EntitlementFeatureType.Feature_ToasterHintType, typeof(talnenia.Common.ToasterType) },
            { EntitlementFeatureType.Feature_UserBreachFoundHintId, typeof(string) },
            { EntitlementFeatureType.Feature_VPNNotInstalledHintId, typeof(string) },
            { EntitlementFeatureType.Feature_WindowsJunkFileHintId, typeof(string) },
            { EntitlementFeatureType.Feature_WindowsJunkfileThreshold, typeof(long) },
            { EntitlementFeatureType.SM_UpdateCheckInterval, typeof(int) },
        };

        /// <summary>
        /// Json.NET calls this after it has filled Key and Data, so Key is already set when its
        /// type is looked up.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // A null Data stays null, and GetFeatureValue returns the default for it.
            if (Data == null)
                return;

            Type type;
            // Any feature missing from DataTypes is taken to be a bool.
            if (!DataTypes.TryGetValue(Key, out type))
                type = typeof(bool);

            // A value that does not fit its feature's type stays as read; GetFeatureValue then
            // gives the default.
            try
            {
                // JToken.FromObject wraps the value as read and ToObject converts it. Example:
                // JSON 30 for Feature_MemoryUseThreshold is read as long 30, becomes int 30, and
                // GetFeatureValue<int> returns 30. A JSON array for Feature_ServicePageCountries
                // becomes a List<string>, and a string such as abc for an int feature throws here
                // and stays a string.
                Data = JToken.FromObject(Data).ToObject(type);
            }
            catch (Exception)
            {
            }
        }
    }
}
