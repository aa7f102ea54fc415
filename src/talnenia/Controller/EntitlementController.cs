/*
 * Keeps the application's licensing and entitlement state in static members: a Products
 * collection, six category components built from it, and the active category whose product answers
 * the product and feature queries. Initialize or InitializeReadOnly must run first, because the
 * category fields stay null until RefreshCategories creates them. ValidateLicense, ActivateLicense
 * and ActivateTrial send requests through the licensing client, replace entries in Products, save
 * them and (except ActivateTrial) rebuild the categories. Changes are signalled on a named system
 * event, which a background thread started by the static constructor waits on, so a signal from
 * another process sharing that name reloads the categories here.
 */
namespace talnenia.Controller
{
	using talnenia.Common;
	using Microsoft.Practices.Prism.Logging;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using SMCommon;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using Entitlements = talnenia.EntitlementDefinitions.Entitlements;

	public static class EntitlementController
	{
		private static Product _defaultProduct;

		/// <summary>
		/// Single client shared by every call to the licensing service: validation, activation,
		/// trial, deactivation and the initial product request.
		/// </summary>
		internal static LicensingClient licensingClient;

		/// <summary>
		/// Points at one of the six category fields below; RefreshCategories re-selects it after
		/// rebuilding them, so it never keeps a stale component once a refresh has run.
		/// </summary>
		public static CategoryComponent ActiveCategory;

		/// <summary>
		/// Replaced by Initialize and InitializeReadOnly, and cleared and refilled by
		/// ValidateLicense; the activation methods add or replace entries in place.
		/// </summary>
		public static Products Products;

		private static bool _offlineTrialExpired;

		public static CategoryComponent Performance;

		public static CategoryComponent Privacy;

		public static CategoryComponent Antivirus;

		public static CategoryComponent Passwords;

		public static CategoryComponent SCU;

		public static CategoryComponent SMFree;

		/// <summary>
		/// Set to true only after the products are loaded and the categories are built.
		/// </summary>
		public static bool IsInitialized;

		/// <summary>
		/// Set just before this process signals the shared event, so the listener thread can tell
		/// its own signal from one raised elsewhere and skip the reload.
		/// </summary>
		private static bool _isLocalNotification;

		/// <summary>
		/// Holds the handle that the listener thread is waiting on, so ResetWaitEvent can reset and
		/// dispose it from outside that thread.
		/// </summary>
		private static EventWaitHandle _licensingEvent;

		/// <summary>
		/// Runs on first use of the class, so the listener thread starts before any Initialize
		/// call.
		/// </summary>
		static EntitlementController()
		{
			licensingClient = new LicensingClient();
			StartLicensingListener();
		}

		public static event EntitlementUpdatedDelegate EntitlementUpdated;

		public static event ActiveProductChangedDelegate ActiveProductChanged;

		public static event ProductActivatedDelegate ProductActivated;

		/// <summary>
		/// Falls back to _defaultProduct when no category is active or the active category has no
		/// product; nearly every getter below reads through this.
		/// </summary>
		public static Product ActiveProduct => ActiveCategory?.Product ?? _defaultProduct;

		public static string ProductName
		{
			get
			{
				// Uses the common title constant when the active product's name is null or empty.
				return (string.IsNullOrEmpty(ActiveProduct?.ProductName)) ? talnenia.Common.CommonConstants.SystemMechanicTitle : ActiveProduct?.ProductName;
			}
		}

		public static string BaseUpdateUrl => ActiveProduct?.BaseUpdateUrl;

		/// <summary>
		/// Lower-cases the product's id, but returns the application id constant unchanged when
		/// there is no active product.
		/// </summary>
		public static string ProductId => ActiveProduct?.ProductId?.ToLower() ?? ApplicationConstants.talneniaAppId;

		public static string EmailAddress => ActiveProduct?.EmailAddress;

		public static string ProductVersion => Utils.GetCurrentProductVersion();

		public static string Language => talnenia.Common.Settings.AppData.Language;

		public static string DeviceName => Environment.MachineName;

		public static string SerialNumber => ActiveProduct?.SerialNumber;

		/// <summary>
		/// Returns 0 when there is no active product.
		/// </summary>
		public static int SegmentId => ActiveProduct?.SegmentId ?? 0;

		public static bool OfflineTrialExpired { get => _offlineTrialExpired; private set => _offlineTrialExpired = value; }

		/// <summary>
		/// Returns the product's value unchanged, but upper-cases the application's ECommId
		/// constant when it falls back to it.
		/// </summary>
		public static string ECommId => ActiveProduct?.ECommId ?? ApplicationConstants.talneniaECommId.ToUpper();

		/// <summary>
		/// With no active product the state is NoKey, so IsKeylessState is true before any product
		/// is loaded.
		/// </summary>
		public static LicenseState LicenseState => ActiveProduct?.LicenseState ?? LicenseState.NoKey;

		public static bool IsSNValid => ActiveProduct?.IsSNValid ?? false;

		public static bool ShowPGRecommendation => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.FeatureRecommendationPG);

		public static bool ShowBPRecommendation => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.FeatureRecommendationBP);

		public static bool ShowSSRecommendation => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.FeatureRecommendationSS);

		public static bool ShowSMUDRecommendation => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.FeatureOneTimeRecommendationSMUD);

		public static bool IsEmailActivation => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_EmailSerialActivation);

		public static string DefaultTheme => GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_DefaultTheme);

		/// <summary>
		/// Loads products from the entitlement root path, builds the categories and returns whether
		/// at least one product was found; a false result still leaves ActiveCategory set, to
		/// Performance.
		/// </summary>
		public static bool Initialize(bool save = false)
		{
			Products = new Products(ApplicationConstants.EntitlementRootPath, false);
			RefreshCategories(save);

			IsInitialized = true;

			return Products.Count() > 0;
		}

		/// <summary>
		/// Same as Initialize but passes true as the second Products constructor argument.
		/// </summary>
		public static bool InitializeReadOnly()
		{
			Products = new Products(ApplicationConstants.EntitlementRootPath, true);
			RefreshCategories(false);

			IsInitialized = true;

			return Products.Count() > 0;
		}

		/// <summary>
		/// Values outside the six handled cases leave ActiveCategory unchanged, yet
		/// ActiveProductChanged is still raised.
		/// </summary>
		public static void SetActiveCategory(CategoryType category)
		{
			switch (category)
			{
				case CategoryType.Performance:
					ActiveCategory = Performance;
					break;

				case CategoryType.Privacy:
					ActiveCategory = Privacy;
					break;

				case CategoryType.Antivirus:
					ActiveCategory = Antivirus;
					break;

				case CategoryType.Passwords:
					ActiveCategory = Passwords;
					break;

				case CategoryType.SCU:
					ActiveCategory = SCU;
					break;

				case CategoryType.SMFree:
					ActiveCategory = SMFree;
					break;
			}
			ActiveProductChanged?.Invoke();
		}

		// Dashboard
		public static bool Dashboard => Performance.IsLicensed && Performance.IsSM;

		// Deepclean
		public static bool DeepClean => (Performance.IsLicensed) ? (Performance.IsSM || Performance.IsSMFree) : false;

		// Tools
		public static bool Tools => (Performance.IsLicensed) ? Performance.IsSM : false;

		// Liveboost
		public static bool LiveBoost => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool ActiveCare => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ActiveCare);

		public static bool InternetSecurity => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_InternetSecurity);

		public static bool Reports => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_Reports);

		public static bool SendBugReport => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_SendBugReport);

		public static int ToasterDisplaySeconds => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_ToasterDisplaySeconds);

		public static bool IsToasterEnabled => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToasterEnabled);

		public static bool CheckForSerialNumber => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_CheckForSerialNumber);

		public static bool RunOnStart => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_RunOnStart);

		public static int EntitlementTimeToLive => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_EntitlementTimeToLive);

		public static bool IsToolBoxClean => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxClean);

		public static bool IsToolBoxSpeedUp => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxSpeedUp);

		public static bool IsToolBoxProtect => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxProtect);

		public static bool IsNetBooster => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_NetBooster);

		public static bool IsToolBoxRecover => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxRecover);

		public static bool IsToolBoxManage => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxManage);

		public static bool IsSuperControlPanel => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ToolBoxSCP);

		public static bool IsRegistryCleanup => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_Registry);

		public static bool DisplayLanguageSelector => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_LanguageSelector);

		public static bool DisplayHints => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_DisplayHints);

		public static bool InstallOnAnotherComputer => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_InstallOnAnotherComputer);

		public static bool IsBackupAndRestore => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_BackupAndRestore);

		public static bool IsSerialNumberExist => !string.IsNullOrEmpty(SerialNumber);

		public static bool IsSMLite => ActiveCategory?.IsSCU ?? false;

		/// <summary>
		/// Unlike the null-tolerant getters around it, this dereferences ActiveCategory and its
		/// Product directly.
		/// </summary>
		public static bool IsEmailConfirmed => ActiveCategory.Product.EmailConfirmed;

		public static bool Repair => ActiveProduct?.IsRepairCase() ?? false;

		/// <summary>
		/// True for both plain and trial expiry; IsTrialState below overlaps it on ExpiredTrial.
		/// </summary>
		public static bool IsServiceExpired => (LicenseState == LicenseState.Expired ||
				   LicenseState == LicenseState.ExpiredTrial);

		public static bool IsTrialExpiredState => LicenseState == LicenseState.ExpiredTrial;

		public static bool IsTrialState => LicenseState == LicenseState.Trial ||
			LicenseState == LicenseState.ExpiredTrial;

		public static bool IsOfferTrial => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_OfferTrial);

		public static bool IsForceUpdate => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_IsForceUpdate);

		/// <summary>
		/// Default of InProduct applies when the feature is missing or its stored value cannot be
		/// cast to ToasterType.
		/// </summary>
		public static ToasterType DashboardHintType => GetFeatureValue<ToasterType>(
					   Entitlements.EntitlementFeatureType.Feature_DashboardHintType, talnenia.Common.ToasterType.InProduct);

		public static ToasterType ToasterdHintType => GetFeatureValue<ToasterType>(
				   Entitlements.EntitlementFeatureType.Feature_ToasterHintType, talnenia.Common.ToasterType.Popup);

		public static int EventsReportingMinInterval => GetFeatureValue<int>(
			   Entitlements.EntitlementFeatureType.Feature_EventsReportingMinInterval, 480);

		public static int LastScanExpirationDays => GetFeatureValue<int>(
			Entitlements.EntitlementFeatureType.Feature_SMFreeLastScanHintId, 3);

		/// <summary>
		/// The default list is created on every read, so callers that modify the returned default
		/// do not affect later reads.
		/// </summary>
		public static List<string> ServiceCountries => GetFeatureValue<List<string>>(
							Entitlements.EntitlementFeatureType.Feature_ServicePageCountries, new List<string>());

		public static CategoryState SMActivationState => Performance.State;

		public static CategoryState PGActivationState => Privacy.State;

		public static CategoryState SSActivationState => Antivirus.State;

		public static CategoryState BPActivationState => Passwords.State;

		/// <summary>
		/// Only a country code of JP, compared ignoring case, looks up the telephone feature; every
		/// other country gets an empty string.
		/// </summary>
		public static string ServiceNumber => talnenia.Common.Settings.AppData.CountryCode.Equals("JP", StringComparison.OrdinalIgnoreCase) ? GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_ServicePageCustomerTelephone, string.Empty) : "";

		/// <summary>
		/// When the feature is missing, decodes the embedded toaster resource as UTF-8 on every
		/// read.
		/// </summary>
		public static string ToasterEventDefinitions => GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_ToasterEventDefinitions,
			Encoding.UTF8.GetString(Resources.Toaster));

		public static bool IsKeylessState => LicenseState == LicenseState.NoKey;

		public static string GetBPActivationURL()
		{
			return GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_ActivationUrlBP, string.Empty);
		}

		public static bool IsToolAllInOnePCCleanup => true;

		public static bool IsInternetCleanup => Performance.IsLicensed;

		public static bool IsWindowsCleanup => Performance.IsLicensed;

		/// <summary>
		/// Each of these three checks the Performance licence first, so the feature flag is ignored
		/// for an unlicensed Performance category.
		/// </summary>
		public static bool IsDriveScrubber => (Performance.IsLicensed) ? GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_DriveScrubber, false) : false;

		public static bool IsSearchRecover => (Performance.IsLicensed) ? GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_SearchRecover, false) : false;

		public static bool IsFileDedup => (Performance.IsLicensed) ? GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_FileDedup, false) : false;

		public static bool IsPUPRemover => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsIncineratorToolExists => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsStartupOptimizer => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsProcessScanner => (Performance.IsLicensed && Performance.IsSM);

		public static bool IsNetworkScanner => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsAdvanceduninstaller => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsSecurityOptimizer => (Performance.IsLicensed) ? Performance.IsSM : false;

		public static bool IsConfigureSystemRestore => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_ConfigureSystemRestore);

		public static bool IsSystemRestore => true;

		public static bool IsSystemTrubleshooter => true;

		public static bool IsMemoryMechanic => true;

		public static bool IsProgramAccelerator => true;

		public static bool IsDiskDefrag => true;

		/// <summary>
		/// Missing or mistyped feature data yields true here, whereas most bool features default to
		/// false.
		/// </summary>
		public static bool IsPrivacyShield => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_PrivacyShield, true);

		public static bool OfferChrome => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_OfferChrome);

		public static bool EnableTelemetry => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_EnableTelemetry, true);

		public static int MemoryUseThreshold => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_MemoryUseThreshold, 80);

		public static long InternetJunkFileThreshold => GetFeatureValue<long>(Entitlements.EntitlementFeatureType.Feature_InternetJunkFileThreshold, 51200000);

		public static long WindowsJunkfileThreshold => GetFeatureValue<long>(Entitlements.EntitlementFeatureType.Feature_WindowsJunkfileThreshold, 51200000);

		public static int MemoryUsageCheckDelay => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_MemoryUsageCheckDelay, 30000);

		public static int MinutesBetweenToasterEventDisplays => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_MinutesBetweenToasterEventDisplays, 60);

		public static int SmartScanToasterFrequency => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_SmartScanToasterFrequency, 7);

		public static int DailyRTToasterDisplayLimit => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_DailyRTToasterDisplayLimit, 3);

		public static string InternetJunkFileHintId => GetFeatureValue<string>(
					Entitlements.EntitlementFeatureType.Feature_InternetJunkFileHintId, "SM000101");

		public static string WindowsJunkFileHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_WindowsJunkFileHintId, "SM000102");

		public static string SystemMemoryHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SystemMemoryHintId, "SM000103");

		public static string SysEventLowMemHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SysEventLowMemHintId, "SM000104");

		public static string SysEventHighCPUUsage => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SysEventHighCPUUsage, "SM000105");

		public static string SysEventHighAppCPUUsage => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SysEventHighAppCPUUsage, "SM000110");

		public static string SysEventFreedCPUUsage => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SysEventFreedCPUUsage, "SM000106");

		public static string SysEventFreedMoreCPUUsage => GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_SysEventFreedMoreCPUUsage,
			"SM000111");

		public static string SysEventNetworkEventHintId => GetFeatureValue<string>(
					   Entitlements.EntitlementFeatureType.Feature_SysEventNetworkEventHintId, "");

		public static string SysEventJoinNetworkEventHintId => GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_SysEventJoinNetworkEventHintId,
			"");

		public static string VPNNotInstalledHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_VPNNotInstalledHintId, "P191218002");

		public static string GMDUpdatesAvailableHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_GMDUpdatesAvailableHintId, "SM000112");

		public static string UserBreachFoundHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_UserBreachFoundHintId, "PG000101");

		public static string LowDiskSpaceHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_LowDiskSpaceHintId, "SM000104");

		public static string SMFreeLastScanHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SMFreeLastScanHintId, "SM000113");

		public static string SMFreeUpgradeHintId => GetFeatureValue<string>(
			Entitlements.EntitlementFeatureType.Feature_SMFreeUpgradeHintId, "SM000114");

		public static int SMRestartFromTrayTimeout => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_SMRestartFromTrayTimeout, 15);

		public static int DeepCleanUIDelay => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_DeepCleanUIDelay, 5);

		public static bool EnableRTT => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_EnableRTT, true);

		public static bool IsUADEnabled => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_EnableUAD, false);

		public static bool IsMyCleanIDEnabled => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_EnableMyCleanID, false);

		public static bool IsPrivateSearchEnabled => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_PrivateSearch, true);

		public static int AppPrioritizerThreshold => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_AppPrioritizerThreshold, 30);

		public static bool SmartAppPrioritizerThreshold => GetFeatureValue<bool>(Entitlements.EntitlementFeatureType.Feature_SmartAppPrioritizerThreshold, true);

		public static int SmartScanVPNIntervalDays => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_SmartScanVPNIntervalDays, 14);
		public static int SmartScanBreachIntervalDays => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_SmartScanBreachIntervalDays, 14);

		public static int MaxTelemetryItemsPerSecond => GetFeatureValue<int>(Entitlements.EntitlementFeatureType.Feature_MaxTelemetryItemsPerSecond, 5);

		public static string TelemetrySamplingTypes => GetFeatureValue<string>(Entitlements.EntitlementFeatureType.Feature_TelemetrySamplingTypes, "product_usage,rt_reports,other_events,backoff_event");

		/// <summary>
		/// Page selection happens in GetAddTimeUrl, based on whether the active product is in a
		/// trial state.
		/// </summary>
		public static string GetAddTimeLink()
		{
			return GetAddTimeUrl(ActiveProduct);
		}

		public static string GetHelpLink()
		{
			// These wrappers differ only in the page id passed on; all resolve against the active
			// product and return an empty string when the service gives back no http link.
			return GetUrlWithEntitlements("211", ActiveProduct);
		}

		public static string GetProductPage()
		{
			return GetUrlWithEntitlements("212", ActiveProduct);
		}

		public static string NeedHelpEnteringActivationKey()
		{
			return GetUrlWithEntitlements("213", ActiveProduct);
		}

		public static string NoFirewallInstalled()
		{
			return GetUrlWithEntitlements("214", ActiveProduct);
		}

		public static string NoAntivirusInstalled()
		{
			return GetUrlWithEntitlements("216", ActiveProduct);
		}

		public static string GetPrivacyPolicy()
		{
			return GetUrlWithEntitlements("221", ActiveProduct);
		}

		public static string GetSalesPolicy()
		{
			return GetUrlWithEntitlements("11", ActiveProduct);
		}

		public static string GetEULA()
		{
			return GetUrlWithEntitlements("220", ActiveProduct);
		}

		public static string GetTrialDownload()
		{
			return GetUrlWithEntitlements("223", ActiveProduct);
		}

		public static string GetFeaturesCompare()
		{
			return GetUrlWithEntitlements("30", ActiveProduct);
		}

		public static string GetContactUs()
		{
			return GetUrlWithEntitlements("24", ActiveProduct);
		}

		public static string GetUpgradeUrl()
		{
			return GetUrlWithEntitlements("13", ActiveProduct);
		}

		public static string GetSMFreeUpgradeUrl()
		{
			return GetUrlWithEntitlements("30", ActiveProduct);
		}

		public static string GetPostUpdateUrl()
		{
			return GetUrlWithEntitlements(ApplicationConstants.PostUpdateUrlId, ActiveProduct);
		}

		public static string GetUninstallInstructionUrl()
		{
			return GetUrlWithEntitlements("225", ActiveProduct);
		}

		public static string GetChatUrl(string lang, string ver)
		{
			// Ignores the active product and always sends the application's own ECommId and app id
			// with the caller's language and version.
			return GetUrlWithRegistry("20", lang, ver, talnenia.Common.ApplicationConstants.talneniaECommId, ApplicationConstants.talneniaAppId);
		}

		public static string GetAddTimeUrl(Product Product)
		{
			// The trial check reads the active product's state, not the state of the product
			// passed in: a trial (including an expired trial) gets page 13, anything else page 12.
			return IsTrialState ? GetUrlWithEntitlements("13", Product) : GetUrlWithEntitlements("12", Product);
		}

		public static string GetUrl(string pageId, Product Product)
		{
			return GetUrlWithEntitlements(pageId, Product);
		}

		/// <summary>
		/// Serialises the request to JSON and resolves it through the shared API; a null product
		/// still sends the request with null product, ecomm, and serial fields.
		/// </summary>
		public static string GetUrlWithEntitlements(string pageId, Product product)
		{
			string result = string.Empty;
			result = SMCommon.API.GetRedirectURL(JObject.
				FromObject(new
				{
					product = product?.ProductId,
					page = pageId,
					ecomm_id = product?.ECommId,
					language = Language,
					serial = product?.SerialNumber,
					version = Utils.GetCurrentProductVersion(),
					segment_id = 0,
					os = Environment.Is64BitProcess ? "win64" : "win32",
				}).ToString());
			// Any result not starting with http, such as an error text, becomes an empty string so
			// callers can test for emptiness.
			if (result.StartsWith("http"))
				return result;
			return string.Empty;
		}

		/// <summary>
		/// Sends only the five given values and returns the service result as is, without the http
		/// check.
		/// </summary>
		public static string GetUrlWithRegistry(string pageId, string lang, string ver, string EcommID, string ProductID)
		{
			return SMCommon.API.GetRedirectURL(JObject.FromObject(new
			{
				product = ProductID,
				page = pageId,
				ecomm_id = EcommID,
				language = lang,
				version = ver,
			}).ToString());
		}

		/// <summary>
		/// Same request shape as GetUrlWithRegistry with the parameters in a different order; the
		/// result is also returned unfiltered.
		/// </summary>
		public static string GetUrl(string EcommId, string ProductId, string pageId, string lang, string ver)
		{
			return SMCommon.API.GetRedirectURL(JObject.FromObject(new
			{
				product = ProductId,
				page = pageId,
				ecomm_id = EcommId,
				language = lang,
				version = ver,
			}).ToString());
		}

		/// <summary>
		/// Builds fresh components for all six categories and then picks the active one, so the old
		/// ActiveCategory object is never kept, only its type.
		/// </summary>
		private static void RefreshCategories(bool save)
		{
			Performance = new CategoryComponent(CategoryType.Performance);
			Privacy = new CategoryComponent(CategoryType.Privacy);
			Antivirus = new CategoryComponent(CategoryType.Antivirus);
			Passwords = new CategoryComponent(CategoryType.Passwords);
			SCU = new CategoryComponent(CategoryType.SCU);
			SMFree = new CategoryComponent(CategoryType.SMFree);

			// A lightweight SCU selection is dropped once more than one product exists, so the
			// priority search below can choose a fuller category.
			if ((ActiveCategory != null) && ((ActiveCategory.IsSCU == true) && (Products.Count > 1)))
					ActiveCategory = null;

			if (ActiveCategory == null)
			{
				// Licensed categories win over merely active ones, in the order Performance,
				// Privacy, Antivirus, Passwords; SMFree is considered only as active. For example,
				// with Passwords licensed and Performance only active, Passwords is chosen.
				if (Performance.IsLicensed)
					SetActiveCategory(CategoryType.Performance);

				else if (Privacy.IsLicensed)
					SetActiveCategory(CategoryType.Privacy);

				else if (Antivirus.IsLicensed)
					SetActiveCategory(CategoryType.Antivirus);

				else if (Passwords.IsLicensed)
					SetActiveCategory(CategoryType.Passwords);

				else if (Performance.IsActive)
					SetActiveCategory(CategoryType.Performance);

				else if (Privacy.IsActive)
					SetActiveCategory(CategoryType.Privacy);

				else if (Antivirus.IsActive)
					SetActiveCategory(CategoryType.Antivirus);

				else if (Passwords.IsActive)
					SetActiveCategory(CategoryType.Passwords);

				else if (SMFree.IsActive)
					SetActiveCategory(CategoryType.SMFree);
			}
			else
				SetActiveCategory(ActiveCategory.Type);

			// SCU is chosen only when nothing else matched and the first product is SCU.
			if (ActiveCategory == null)
				if(Products.Count > 0 && Products[0].IsSCU)
					SetActiveCategory(CategoryType.SCU);

			// Last resort, so ActiveCategory is never null after this method returns.
			if (ActiveCategory == null)
				SetActiveCategory(CategoryType.Performance);
		}

		/// <summary>
		/// Checks if any of the products has a valid serial number or is free
		/// </summary>
		/// <returns>true if any product has a valid serial number or is free</returns>
		public static bool IsAnyProductActivated()
		{
			// Throws if called before Initialize, since Products is still null then.
			return Products.Find(e => (e.IsSNValid == true) || (e.IsFree == true)) != null;
		}

		/// <summary>
		/// Checks if any of the products is in Active, Trial or Freemium state
		/// </summary>
		/// <returns>true if any product is valid</returns>
		public static bool IsAnyProductValid()
		{
			var LState = new LicenseState[] { LicenseState.Active, LicenseState.Trial, LicenseState.Freemium };
			return Products.Find(e => (e.LicenseState.In(LState) == true)) != null;
		}

		/// <summary>
		/// Looks up the first entitlement of the active product with the given key and casts its
		/// data to T. A missing product, missing key, or any cast failure, for example stored data
		/// whose runtime type differs from T, falls through to defResult.
		/// </summary>
		public static T GetFeatureValue<T>(Entitlements.EntitlementFeatureType feature, T defResult = default(T))
		{
			try
			{
				var entitlement = ActiveProduct?.Entitlements?.FirstOrDefault(e => e.Key == feature);
				if (entitlement != null)
				{
					// Both branches return the same cast; for an enum T the data must also match a
					// defined member to take the first branch.
					if (typeof(T).IsEnum && Enum.IsDefined(typeof(T), entitlement.Data))
					{
						return (T)(object)entitlement.Data;
					}

					return (T)(object)entitlement.Data;

				}
			}
			catch
			{
			}
			return defResult;
		}

		/// <summary>
		/// Re-validates every activated product with the server and, when the server answers,
		/// replaces the whole Products collection with the returned entries.
		/// </summary>
		public static void ValidateLicense()
		{
			try
			{
				// Cleared up front so a successful response, or an exception, leaves it false.
				OfflineTrialExpired = false;
				var before = JsonConvert.SerializeObject(Products);
				string machineId = Utils.GetMachineID(true);
				// All activated products share one machine id and device name; Guid.Parse throws
				// on a malformed id, which lands in the catch below and is logged.
				var activeBridgeList = Products.Where(e => e.IsActivated).Select(e => 
										new ValidateRequests
										{
											MachineID = machineId,
											ProductId = Guid.Parse(e.ProductId),
											ECommId = Guid.Parse(e.ECommId),
											DeviceName = DeviceName,
											LicenseKey = e.SerialNumber,
											ProductVersion = Utils.GetCurrentProductVersion()
										}).ToList();
				// With no activated products nothing is sent, but the finally block still raises
				// the update notification.
				if (activeBridgeList.Count == 0)
					return;

				string jsonresult = licensingClient.Validate(activeBridgeList);
				var productList = JsonConvert.
										DeserializeObject<List<Product>>(jsonresult);
				if (productList?.Count > 0)
				{
					Products.Clear();
					// Only entries without an error are kept, so a product the server rejects
					// disappears from Products; among the kept ones only those with a valid serial
					// are saved to disk.
					productList.ForEach(e => { if (e.error == Entitlements.EntitlementErrorCode.None) { e.LastCheck = DateTime.Now; if (e.IsSNValid) { e.Save(); } Products.Add(e); } });
					// Settings are reloaded before the update time is stamped.
					talnenia.Common.Settings.AppData.ReloadData();
					talnenia.Common.Settings.AppData.EntitlementUpdateTime = DateTime.Now;
					RefreshCategories(true);
				}
				else
				{
					// An empty or null response counts as offline: the trial is marked expired
					// once the last successful update time falls outside the entitlement
					// time-to-live.
					OfflineTrialExpired = !Utils.IsDateWithinRange(talnenia.Common.Settings.AppData.EntitlementUpdateTime,
					  EntitlementTimeToLive);
				}
			}
			catch (Exception ex)
			{
				talnenia.Common.Logging.Log(ex, Category.Exception, Priority.Medium);
			}
			finally
			{
				// Runs on every path, including the early return and exceptions, so listeners are
				// always told to re-read.
				NotifyEntitlementUpdated();
			}
		}

		/// <summary>
		/// Activates a serial for the active product's ids and, on success, stores the returned
		/// product in place of any entry with the same ProductId.
		/// </summary>
		public static Entitlements.EntitlementErrorCode ActivateLicense(string serial, string email)
		{
			Product Product = null;

			// Dashes are stripped before the duplicate check and the request, so ABCD-1234 and
			// ABCD1234 are treated as the same serial.
			serial = serial.Replace("-", "");

			// A serial already held by a product with a valid serial number is rejected before any
			// network call; the comparison ignores case.
			if (Products.Count(e => ((e.IsSNValid) && (e.SerialNumber.Equals(serial, StringComparison.OrdinalIgnoreCase)))) > 0)
			{
				return Entitlements.EntitlementErrorCode.LicenseSerialAlreadyExists;
			}

			string machineId = Utils.GetMachineID(true);
			string version = Utils.GetCurrentProductVersion();
			// The ids come from the active product or from the application constants when there is
			// none; Guid.Parse exceptions are not caught here and reach the caller.
			ActivateRequests activateRequests = new ActivateRequests
			{
				MachineID = machineId,
				LicenseKey = serial,
				UserId = email,
				ProductId = Guid.Parse(ProductId),
				ECommId = Guid.Parse(ECommId),
				ProductVersion = version,
				Language = Language,
				DeviceName = Environment.MachineName
			};
			string jsonResult = licensingClient.Activate(activateRequests);

			Product = JsonConvert.DeserializeObject<Product>(jsonResult);
			// A null response is split into a connection failure or a generic service error by
			// checking internet availability afterwards.
			if (Product == null)
			{
				if (!talnenia.Common.CommonUtil.IsInternetAvailable())
				{
					return Entitlements.EntitlementErrorCode.InternetConnectionFailed;
				}
				return Entitlements.EntitlementErrorCode.UnknownServiceError;
			}
			if (Product.error == Entitlements.EntitlementErrorCode.None)
			{
				// Replacing at the same index keeps the list order; a new ProductId is appended.
				var p = Products?.FirstOrDefault(e => e.ProductId.Equals(Product.ProductId));
				if (p == null)
					Products.Add(Product);
				else
					Products[Products.IndexOf(p)] = Product;

				Product.Save();
				// Categories are rebuilt before the activation event so handlers see the new
				// product as active.
				RefreshCategories(true);
				RaiseProductActivated();
				talnenia.Common.Settings.AppData.EntitlementUpdateTime = DateTime.Now;
			}

			// Any server error code is returned as is without touching Products.
			return Product.error;
		}

		/// <summary>
		/// Same request flow as ActivateLicense with an empty licence key and caller-supplied ids,
		/// but it neither refreshes categories nor raises events, so ActiveCategory still refers to
		/// the old components until a later refresh.
		/// </summary>
		public static Entitlements.EntitlementErrorCode ActivateTrial(string ProductId, string AppId, string EcommID, string email, string version)
		{
			Product Product = null;
			string machineId = Utils.GetMachineID(true);
			ActivateRequests activateRequests = new ActivateRequests
			{
				MachineID = machineId,
				LicenseKey = string.Empty,
				UserId = email,
				ProductId = Guid.Parse(ProductId),
				ECommId = Guid.Parse(EcommID),
				ProductVersion = version,
				Language = Language,
				DeviceName = Environment.MachineName,
			};
			string jsonResult = licensingClient.Activate(activateRequests);

			Product = JsonConvert.DeserializeObject<Product>(jsonResult);
			if (Product == null)
			{
				if (!talnenia.Common.CommonUtil.IsInternetAvailable())
				{
					return Entitlements.EntitlementErrorCode.InternetConnectionFailed;
				}
				return Entitlements.EntitlementErrorCode.UnknownServiceError;
			}
			if (Product.error == Entitlements.EntitlementErrorCode.None)
			{
				var p = Products?.FirstOrDefault(e => e.ProductId.Equals(Product.ProductId));
				if (p == null)
					Products.Add(Product);
				else
					Products[Products.IndexOf(p)] = Product;

				Product.Save();
			}

			return Product.error;
		}

		public static void DeactivateLicense()
		{
			licensingClient.Deactivate();
		}

		public static bool ConfirmEmail(string serial)
		{
			serial = serial.Trim().Replace("-", "");
			// The active product is asked to confirm first; if there is no active category or that
			// returns false, the serial is activated with the stored email instead.
			var result = (ActiveCategory?.Product.ConfirmEmail(serial)) ?? false;
			return result ? result : (ActivateLicense(serial, EmailAddress) == Entitlements.EntitlementErrorCode.None);
		}

		/// <summary>
		/// Returns the service's product list for the given ids; the result may be null if the
		/// response deserialises to nothing.
		/// </summary>
		internal static List<Product> RequestInitialProducts(Guid eCommId, Guid productId)
		{
			InitilizeRequest initilizeRequest = new InitilizeRequest
			{
				MachineID = Utils.GetMachineID(true),
				ECommId = eCommId,
				ProductId = productId,
				DeviceName = Environment.MachineName,
				Language = Language,
				ProductVersion = Utils.GetCurrentProductVersion()
			};
			var result = JsonConvert.DeserializeObject<System.Collections.Generic.List<Product>>(licensingClient.Initialize(initilizeRequest));
			return result;
		}


		private static void RaiseProductActivated()
		{
			// Requires a running WPF Application; the activation event and the update notification
			// run later on its dispatcher thread, not inside the caller.
			var dispatcherJob = Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProductActivated?.Invoke(); EntitlementController.NotifyEntitlementUpdated(); }));
		}

		private static void NotifyEntitlementUpdated()
		{
			// Opens or creates the named auto-reset event shared with other processes; setting it
			// wakes the listener threads waiting on that name.
			var ev = new EventWaitHandle(false, EventResetMode.AutoReset, talnenia.Common.CommonConstants.GLOBAL_ActiveBridgeLicensingEvent);
			// Marked before Set so this process's own listener skips a reload for a change it
			// already applied.
			_isLocalNotification = true;
			var result = ev.Set();
			// Without a WPF Application, for example in a non-UI host, handlers run synchronously
			// on the calling thread.
			if (Application.Current != null)
			{
				var dispatcherJob = Application.Current.Dispatcher.BeginInvoke(new Action(() => EntitlementUpdated?.Invoke()));
			}
			else
			{
				EntitlementUpdated?.Invoke();
			}
		}

		/// <summary>
		/// Background thread, so it never keeps the process alive on exit.
		/// </summary>
		private static void StartLicensingListener()
		{
			(new Thread(ListenForLicensingEvents) { IsBackground = true }).Start();
		}

		/// <summary>
		/// Loops forever: opens the shared named event, blocks until it is signalled, reloads
		/// categories unless the signal came from this process, then clears the flag and resets the
		/// event.
		/// </summary>
		private static void ListenForLicensingEvents()
		{
			while (true)
			{
				try
				{
					_licensingEvent = new EventWaitHandle(false, EventResetMode.ManualReset, talnenia.Common.CommonConstants.GLOBAL_ActiveBridgeLicensingEvent);
					_licensingEvent.WaitOne();

					if (!_isLocalNotification)
					{
						// Reload runs on the UI dispatcher when one exists so handlers of
						// EntitlementUpdated run on the UI thread.
						if (Application.Current != null)
						{
							var dispatcherJob = Application.Current.Dispatcher.BeginInvoke(new Action(() =>
							{
								ReloadEntitlements();
							}));
						}
						else
						{
							ReloadEntitlements();
						}
					}
					_isLocalNotification = false;
					var x = _licensingEvent.Reset();
				}
				catch (Exception e)
				{
					// Pauses a second before retrying so a persistent failure does not spin the
					// thread.
					Thread.Sleep(1000);
					Logging.Log(e, Category.Debug, Priority.Medium);
				}
			}
		}

		/// <summary>
		/// Resets and disposes the handle the listener is waiting on; it is null until the listener
		/// has opened it once.
		/// </summary>
		public static void ResetWaitEvent()
		{
			_licensingEvent?.Reset();
			_licensingEvent?.Dispose();
		}

		/// <summary>
		/// Rebuilds categories from the current Products in memory and raises EntitlementUpdated
		/// directly, without signalling the shared event again; failures are logged, not thrown.
		/// </summary>
		private static void ReloadEntitlements()
		{
			try
			{
				RefreshCategories(true);
				EntitlementUpdated?.Invoke();
			}
			catch (Exception ex)
			{
				Logging.Log(ex, Category.Debug, Priority.Medium);
			}
		}
	}
}
