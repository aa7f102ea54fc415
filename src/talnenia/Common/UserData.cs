namespace talnenia.Common
{
    #region using directives

    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using talnenia.Controller;
    using talnenia.Utilities;

    #endregion

    public class UserData : BaseSettings
    {
        /// <summary>
        /// This is set when the theme is changed 
        /// </summary>
        public event EventHandler<string> ThemeChanged;

        /// <summary>
        /// This is a public mutable field, not a property, so it has no persisted default and
        /// reflection over properties does not see it.
        /// </summary>
        public string HideToolExpiryDate = "HideTool_Expiry_Date";

        /// <summary>
        /// This is a public mutable field, like the one above. Assigning to it changes the string
        /// for every reader of this instance.
        /// </summary>
        public string CreditHideToolExpiryDate = "Credit_HideTool_Expiry_Date";

        // Temp folders, with environment variables that the properties expand on each read.
        private const string sAllUserTemp = @"%ALLUSERSPROFILE%\Temp";
        private const string sCommonLocalAppData = @"%LOCALAPPDATA%\Temp";
        private const string sTempFolder = @"%SystemRoot%\Temp";

        public UserData()
            : base(ControllerConstants.SettingsDatabaseName)
        {
            // Items is replaced by whatever the migration returned, so anything loaded into Items
            // before this line is dropped. When there is no legacy file, the result is an empty
            // dictionary.
            Items = ProcessLegacyUserData();

            // If in memory userdata items are greater than zero,
            // then we have processed new items and need to save.
            if (Items.Count > 0)
            {
                // This saves only when the migration produced at least one value. A start with no
                // legacy file, or with an empty legacy table, writes nothing.
                SaveData();
            }
        }

        #region "Legacy Convert Methods"

        /// <summary>
        /// We need to pull in old settings, because currently, we store these in the xml database. 
        /// If the user does not have the settings database, or shopd values are missing, we go grab them from the legacy datastore
        /// (either the talneniaSettings file or the talneniaUserDataDB.json).
        /// Once we do this, if we are able to get Some settings from the Database, we save them to the new database talneniaSettingsDB.json, and delete them from the old json file.
        /// </summary>
        public Dictionary<string, object> ProcessLegacyUserData()
        {            
            // This dictionary is the return value. If an exception is swallowed below, the entries
            // added before the failure are still returned.
            var processUserDataDictionary = new Dictionary<string, object>();            
            // Callers block here until they own the mutex. On another thread or process the file
            // read and delete below cannot interleave with the same work.
            try
            {
                // The WaitOne result is not checked. Without a timeout, WaitOne only returns once
                // ownership is held.
                var wasLocked = m_mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
            // Every failure from here on is swallowed. This covers a missing folder, unreadable or
            // malformed JSON, a duplicate key, and a tick count past DateTime.MaxValue. After such
            // a failure the legacy file is left on disk, so the next start tries the migration
            // again.
            try
            {
                // This instance is not read anywhere below.
                var legacyUserData = new LegacyUserData();
                // The legacy file sits in the product's AppData folder, under the user database
                // name.
                var userPath = Path.Combine(TalneniaFolderPaths.AppDataProductFolder, ControllerConstants.UserDatabaseName);
                // With no legacy file, nothing is migrated and an empty dictionary is returned.
                if (File.Exists(userPath))
                {
                    // The whole file is read into memory before it is parsed.
                    var json = Utils.ReadJSONFromFile(userPath);
                    // If the JSON holds no table, UserSettingsTable can be null. The foreach below
                    // then throws, and the catch swallows it, so the file is kept.
                    var userData = JsonConvert.DeserializeObject<LegacyUserData>(json);
                    // Legacy entries are handled in file order. Two entries with the same name
                    // make Dictionary.Add throw on the second one, which aborts the migration and
                    // keeps the file.
                    foreach (var legacyItem in userData.UserSettingsTable)
                    {
                        // GetType() is the runtime type, so public properties of subclasses and of
                        // the base class also count as matches. The public string fields near the
                        // top of the class are fields, not properties, so legacy entries with
                        // those names are never migrated.
                        foreach (var userDataItem in GetType().GetProperties())
                        {
                            // Matching is ordinal and case-sensitive. A legacy name that differs
                            // only in case is silently skipped.
                            if (userDataItem.Name.Equals(legacyItem.Name))
                            {
                                // If we are processing the datetime, we need to convert it to the new format.
                                // we should check to make sure we don't process a 0 datetime.
                                if (!legacyItem.Name.Equals(AppConstants.sLastAnalyzedDateTime))
                                {
                                    // Any value that parses as a long is treated as a possible
                                    // tick count. This includes the counters and indices, which
                                    // are plain integers.
                                    if (long.TryParse(legacyItem.Value, out var ticksValue))
                                    {
                                        // Ticks past DateTime.MaxValue make this constructor
                                        // throw, and the catch then ends the whole migration.
                                        // Small integers such as "6" become a date in year 1.
                                        var tempDate = new DateTime(ticksValue);
                                        // Make sure it is a normal year in the 2000's.

                                        if (tempDate.Year > 2000)
                                        {
                                            // A value whose year is after 2000 is stored as a
                                            // DateTime, not as ticks. For example,
                                            // 637000000000000000 ticks falls in 2019 and is
                                            // converted, while "6" falls in year 1 and stays "6".
                                            processUserDataDictionary.Add(legacyItem.Name, tempDate);
                                        }
                                        else
                                        {
                                            // Numbers that do not land after the year 2000 keep
                                            // their original text, so indices and counters survive
                                            // unchanged.
                                            processUserDataDictionary.Add(legacyItem.Name, legacyItem.Value);
                                        }
                                    }
                                    else
                                    {
                                        // Non-numeric values such as "True" or free text are
                                        // copied as they are.
                                        processUserDataDictionary.Add(legacyItem.Name, legacyItem.Value);
                                    }
                                }
                            }
                        }
                    }
                    // delete the user data db. 				
                    File.Delete(userPath);
                }
            }
            catch
            {
            } finally
            {
                // The mutex is released even after a failure or an abandoned-mutex wait, since
                // ownership was gained in both cases. If it is not released, other waiters on the
                // same mutex block.
                m_mutex.ReleaseMutex();
            }
            // Keys are property names and values are either raw legacy text or DateTime values.
            return processUserDataDictionary;
        }

        #endregion


        #region "AutoSecurity"

        /// <summary>
        /// Automatically download and install program updates.
        /// </summary>
        public bool AutoUpdateSoftware
        {
            get
            {
                // The default applies whenever no stored value exists, including after the legacy
                // migration found none.
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Enable ActiveCare® for automatic care for my computer.
        /// </summary>
        public bool ActiveCareEnabled
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Disable all automatic scheduled tasks.
        /// </summary>
        public bool ScheduledTasksDisabled
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Last time Auto-Update ran
        /// </summary>
        public DateTime LastCheckForUpdate
        {
            get
            {
                // DateTime.MinValue stands for "never checked". Comparisons against the current
                // time treat it as long overdue.
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion

        #region "ActiveCare"

        /// <summary>
        /// PC Cleanup scans Registry for performance issues.
        /// </summary>
        public bool IsPCCleanupRegistry
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// PC Cleanup scans Internet Explorer for performance issues.
        /// </summary>
        public bool IsPCCleanupInternet
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// PC Cleanup scans Windows for performance issues.
        /// </summary>
        public bool IsPCCleanupWindows
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// PC Cleanup scans Start-up for performance issues.
        /// </summary>
        public bool IsOptimizeStartup
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Optimize System Drive scans your System Drive for optimization opportunities.
        /// </summary>
        public bool IsOptimizeSystemDrive
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Privacy Guardian closes open ports on your computer to protect your privacy and security online.
        /// </summary>
        public bool IsPrivacyGuardianAC
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Show active, live progress bar when running repairs.
        /// </summary>
        public bool ShowProgressACRepairs
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Show active, live progress bar when scanning for errors.
        /// </summary>
        public bool ShowProgressACAnalysis
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Don't Run between hours is checked
        /// </summary>
        public bool DontRunBetweenCheckbox
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Show Try or Buy alert with free trial product. Select to not disrupt your automatic maintenance with notifications about IntelliMax.
        /// uncheckes means dont show the banner.
        /// </summary>
        public bool IsShowFreeTrialProductBarChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Index of "until X" combo-box for "Dont Run Between" Checkbox
        /// </summary>
        public int DontRunEndIdx
        {
            get
            {
                // This is a position in the "until" list. It must stay within that list's item
                // count.
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Index of "From X" combo-box for "Dont Run Between" Checkbox
        /// </summary>
        public int DontRunStartIdx
        {
            get
            {
                // This is a position in the "from" list. It must stay within that list's item
                // count.
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Determines the number of hours between each PCAssist scan
        /// </summary>
        public int TimeFrameFrequencyIndex
        {
            get
            {
                // This is an index into the frequency choices, not an hour count.
                return GetProperty(defaultValue: 6);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// The last time AC was run in Ticks Format.
        /// </summary>
        public long ACLastTimeRunTicks
        {
            get
            {
                // 0 ticks is equal to DateTime.MinValue, meaning ActiveCare has never run.
                return GetProperty(defaultValue: 0L);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Auto-Repair needs to run analysis on Page Load
        /// </summary>
        public bool NeedsAnalyzingOnLoad
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Do not run auto-repair while computer is on battery
        /// </summary>
        public bool DontRunOnBatteryCheckBox
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Wake the computer to run ActiveCare.
        /// </summary>
        public bool WakeACCheckbox
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Prompt Before Repair - Auto-Repair Settings
        /// </summary>
        public bool PromptBeforeRepair
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Skipped Recommendations in the format of category_subtitle
        /// Separated by the pipe character(|)
        /// </summary>
        public string SkippedRecommendations
        {
            set
            {
                SetProperty(value);
            }
        }
        #endregion

        #region "Overlay Settings"
        /// <summary>
        /// Save ActiveCare Undo Files: Registry Tool
        /// </summary>
        public bool SaveUndoRegisrtyTool
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Save ActiveCare Undo Files: Network Booster Tool
        /// </summary>
        public bool SaveUndoNetBoosterTool
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Save ActiveCare Undo Files: Security Tool
        /// </summary>
        public bool SaveUndoSecurityTool
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Show hints and tips for improving your PC's performance and security.
        /// </summary>
        public bool ShowHintsAndTips
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Display Windows Notifications Checkbox
        /// </summary>
        public bool DisplayDesktopMessages
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Display Windows Notifications Checkbox
        /// </summary>
        public bool DisplayEventBasedToasters
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        public int LastEventBasedToasterIndex
        {
            get
            {
                // This is a position in the toaster sequence, starting at 0.
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion



        #region "Clean Up (Custom Scan)"

        public bool InternetFilesDelete
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        public bool InternetFilesIncinerate
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion


        #region "Exclusions"

        /// <summary>
        /// Automatically exclude registry items that have been deleted 'recently'.
        /// </summary>
        public bool AutoExcludeRegistry
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion

        #region Dashboard"   
        /// <summary>
        /// Has the shortcut been installed to disable the Intellimax Tray Icon when SS installed
        /// </summary>
        public bool SMShortcutsInstalled
        {
            get
            {
                return GetProperty<bool>(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Last analyze time and results cache
        /// </summary>
        public DateTime LastAnalyzeRunTime
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Last SM Free analyze time
        /// </summary>
        public DateTime LastSMFreeAnalyzeRunTime
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Last SM Free event id
        /// </summary>
        public string LastSMFreeEventId
        {
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Total items scanned
        /// </summary>
        public long TotalItemsScanned
        {
            get
            {
                return GetProperty(defaultValue: 0L);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Total problems found
        /// </summary>
        public long TotalProblems
        {
            get
            {
                return GetProperty(defaultValue: 0L);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// System Scan Status Text
        /// </summary>
        public string SystemScanStatus
        {
            set
            {
                SetProperty(value);
            }
        }


        /// <summary>
        /// System Shield was on before user used Privacy Shield
        /// Save previous SS settings
        /// Starts and stops System Shield in a few places (when user clicks Privacy Shield switch, SS finishes install.
        /// also used by dev team to make sure we dont remove or override actual SS settings.
        /// </summary>
        public string PrivacyShieldOriginalSettings
        {
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Protection Index
        /// </summary>
        public int SystemStatus
        {
            get
            {
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Last Port Scan Analyze Run time
        /// </summary>
        public DateTime LastPortScanAnalyzeRunTime
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Last Network Scan Analyze Run time
        /// </summary>
        public DateTime LastNetworkScanAnalyzeRunTime
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion

        #region Custom Scans

        /// <summary>
        /// Overlay that lets user know that they can't clean up internet junk while internet explorer is open
        /// dont ask me again setting
        /// </summary>
        public bool InternetJunkCannotCleanOverlayDontPromptAgain
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Restore Overlay - Don't ask me again checkbox setting
        /// </summary>
        public bool RestoreDontPromptAgainChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Delete Overlay - Don't ask me again checkbox setting
        /// </summary>
        public bool DeleteDontPromptAgainChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Exclude Overlay - Don't ask me again checkbox setting
        /// </summary>
        public bool ExcludeDontPromptAgainChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// ShowInstallSystemShield dialog
        /// </summary>
        public bool ShowInstallSystemShieldDialog
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Overlay that lets user know that they can't clean up internet junk while internet explorer is open
        /// dont ask me again setting
        /// </summary>
        public bool DSFinalConfirmationOverlayDontPromptAgainChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Don't show the x close confirmation tip next time.
        /// </summary>
        public bool DontShowCloseConfirmationTip
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        #endregion

        #region System Shield(MK)

        /// <summary>
        /// System Shield AV Monitor
        /// </summary>
        public bool SMAVMonitor
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// System Shield Firewall Monitor
        /// </summary>
        public bool SMFirewallMonitor
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        ///  System Shield signatures are downloaded date.
        /// </summary>
        public DateTime TUDsDownloadDate
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion


        #region "Help"
        /// <summary>
        /// The date/time the toaster was last displayed
        /// </summary>
        public DateTime ToasterDisplayDate
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }
        #endregion

        #region "Proxy"
        /// <summary>
        /// Proxy user password
        /// </summary>
        public string ProxyPassword
        {
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Proxy - Auto-Detect is checked
        /// </summary>
        public bool AutoDetectProxyIsChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Proxy - Don't Use Proxy is checked
        /// </summary>
        public bool DontUseProxyIsChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Proxy - Use Specific Proxy is checked
        /// </summary>
        public bool UseSpecificProxyIsChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Proxy - Proxy requires password
        /// </summary>

        public bool ProxyRequiresAuthenticationChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// ProxyServer that IntelliMax should use.
        /// </summary>
        public string ProxyServerTxt
        {
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Proxy port
        /// </summary>
        public string ProxyPortTxt
        {
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Proxy user name
        /// </summary>
        public string ProxyUserNameTxt
        {
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Proxy user password
        /// </summary>
        public string ProxyPasswordTxt
        {
            set
            {
                SetProperty(value);
            }
        }

        #endregion

        #region "MainWindow"

        /// <summary>
        /// Activated user theme
        /// </summary>
        public string SelectedTheme
        {
            set
            {
                SetProperty(value);
                // The event fires after the value is stored, with the new theme name. It fires on
                // every set, even when the value is unchanged. With no subscribers, the
                // null-conditional call does nothing.
                ThemeChanged?.Invoke(this, value);
            }
        }
    
        #endregion

        #region "App Prioritizer"
        /// <summary>
        /// App Prioritizer Ignore List               
        /// </summary>
        public ObservableCollection<AppPriorIgnoredItem> AppPrioritizerIgnoredApps
        {
            get
            {
                // A new empty collection is built on every get and passed as the default. Changes
                // to a returned default are not persisted unless the collection is assigned back
                // through the setter.
                var apps = new ObservableCollection<AppPriorIgnoredItem>();
                return GetProperty(defaultValue: apps);
            }
            set
            {
                // This setter uses the force-save variant, unlike most settings in this class.
                SetPropertyForceSave(value);
            }
        }

        /// <summary>
        /// True if App Prioritizer is enabled
        /// </summary>
        public bool IsAppPrioritizerEnabled
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        #endregion

        #region "System Shield"
        /// <summary>
        /// Use SmartDetection for Scheduled Scans
        /// </summary>
        public bool SSScanAllFiles
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Scan Packed Files
        /// </summary>
        public bool SSScanPacked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// for the AI settings when new threats are found
        public bool SSUseArtificialIntelligenceIsChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Show me infection found dialoge when scans are performed (default true).
        /// </summary>
        public bool SSDisplayMessageInfectionFoundIsChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Start Malwarekiller when windows starts(default true).
        /// </summary>
        public bool SSStartSSAtStartupIsChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Show Malwarekiller's windows while updating AV Definitions(default true).
        /// </summary>
        public bool SSShowProgrsssDuringAVUpdatesIsChecked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Auto-Update Definitions.
        /// </summary>
        public bool SSAutoDownloadDefs
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// SS First ActionComboBox index
        /// </summary>
        public int SSFirstActionComboBoxIdx
        {
            get
            {
                // The three action combo boxes default to 0, 1 and 2, so each starts on a
                // different entry.
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Last SS scan date.
        /// </summary>
        public DateTime? SCULastScanDate
        {
            get
            {
                // Null means no scan date has been recorded, which is different from
                // DateTime.MinValue.
                return GetProperty<DateTime?>(defaultValue: null);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// SS Second ActionComboBox index
        /// </summary>
        public int SSSecondActionComboBoxIdx
        {
            get
            {
                // This is the second of the three action defaults.
                return GetProperty(defaultValue: 1);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// SS Third ActionComboBox index
        /// </summary>
        public int SSThirdActionComboBoxIdx
        {
            get
            {
                // This is the third of the three action defaults.
                return GetProperty(defaultValue: 2);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// SS Check for updates ComboBox index
        /// </summary>
        public int SSCheckForUpdatesIdx
        {
            get
            {
                // This is an index into the update-check choices, not a count of hours.
                return GetProperty(defaultValue: 5);
            }
            set
            {
                SetProperty(value);
            }
        }


        /// <summary>
        /// SS Selected Drives List(string)
        /// </summary>
        public string SSSelectedDrivesList
        {
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// SS Full scan date and time
        /// </summary>
        public DateTime SSFullScanDateTime
        {
            get
            {
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// System Shield virus definition update interval.
        /// </summary>
        public TimeSpan AVUpdateInterval
        {
            get
            {
                // The interval is stored as a TimeSpan. The default is 6 hours.
                return GetProperty(defaultValue: TimeSpan.FromHours(6));
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Move infected files, spyware, and browser cookies to quarantine. Dangerous infections will always be quarantined.(Malware Killer only)
        /// </summary>
        public bool DeleteInfectedFiles
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// MK Auto Upload checkbox
        /// </summary>
        public bool MKAutoUploadChecked
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Scan packed files. Some infections are in files that have been compressed and cannot be identified during a smart scan. If you select this option, Malware Killer will scan all compressed files for infections, slowing down your scans.
        /// </summary>
        public bool MKScanPacked
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Malware Killer: Scan all files.  Malware Killer will scan everyfile it finds during the scan. This increases the time it takes to complete a scan, but subsequent scanning is faster due to Malware Killer’s advanced caching.
        /// </summary>
        public bool MKScanAllFiles
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Enables AI Technology when scanning for viruses.
        /// </summary>
        public bool MKUseArtificialIntelligence
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// System Shield: Enable Open Port Tracking.
        /// </summary>
        public bool PGTrackingEnabled
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// System Shield: Display the toaster when PG tracks a port.
        /// </summary>
        public bool PGNotificationsEnabled
        {
            get
            {
                return GetProperty(defaultValue: true);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Has the user elected to hide the tutorial?
        /// </summary>
        public bool PGTutorialHidden
        {
            get
            {
                return GetProperty(defaultValue: false);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Current enumerated step index.  Used to see where someone left off, if the decide to close at any point.
        /// </summary>
        public int PGTutorialStep
        {
            get
            {
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Current enumerated notification type.  How does the user want the toaster to look?
        /// </summary>
        public int PGNotificationsIndx
        {
            get
            {
                return GetProperty(defaultValue: 0);
            }
            set
            {
                SetProperty(value);
            }
        }
        /// <summary>
        /// Last time the tracker toaster displayed, so we can display it every 24h.
        /// </summary>
        public DateTime PGTrackerToasertTime
        {
            get
            {
                // DateTime.MinValue makes the first 24-hour check pass at once.
                return GetProperty(defaultValue: DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Users tailored filter
        /// User can add procecess exclusion in Port Tracker.
        /// Notification's example if Microsoft office
        /// C:|\.*Microsoft Office\.*
        /// For regex to filtering specfic program, we need to add regex string in this format (PG filter)
        /// [ActualRegex]|[processname]
        /// can be delimited multiple entries with a ;
        /// </summary>
        public string PGTrackerFilter
        {
            set
            {
                SetProperty(value);
            }
        }
        #endregion


        /// <summary>
        /// When the user logs in it sets the registration info.
        /// </summary>
        public string RegActivationEmail { get; set; }
        /// <summary>
        /// The registrationActivation key
        /// </summary>
        public string RegActivationKey { get; set; }


        /// <summary>
        /// This retains what time it was displayed for the Event based notifications.
        /// </summary>
        public List<HintEventTracker> HintEventTrackers { get; set; } = new List<HintEventTracker>();

        /// <summary>
        /// This list starts empty on every new instance and is not backed by the settings database.
        /// </summary>
        public List<HintEventTracker> SysEventTrackers { get; set; } = new List<HintEventTracker>();

        /// <summary>
        /// Getter/Setter for the toaster override to show toasters 24 hours
        /// </summary>
        public string ToasterTwentyFourLimitOverride { get; set; } = CommonConstants.Override24HourRule;


        /// <summary>
        /// Last time the Repu toaster displayed, so we can display it every X times it displays.
        /// </summary>
        public DateTime LastRTEventToasterDisplay { get; set; } = DateTime.MinValue;

        /// <summary>
        /// How many times the RT notifications was displayed.
        /// </summary>
        public int RTEventToasterDisplayCount { get; set; }


        #region "ActiveCare"

        /// <summary>
        /// google chrome cache path
        /// </summary>        
        public string GoogleChromeCachePath { get; set; }
        /// <summary>
        /// Edge cache path
        /// </summary>        
        public string EdgeCachePath { get; set; }
        /// <summary>
        /// Firefox cache path
        /// </summary>        
        public string FireFoxCachePath { get; set; }
        /// <summary>
        /// Internet Explorer's cache path
        /// </summary>        
        public string IECachePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
        /// <summary>
        /// Opera cache path
        /// </summary>        
        public string OperaCachePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Opera Software\\Opera Stable\\Cache";
        /// <summary>
        /// Safari cache path
        /// </summary>        
        public string SafariCachePath { get; set; }
        /// <summary>
        /// Commond desktop folder
        /// </summary>        
        public string CommonDesktopFolder { get; set; } = "";
        /// <summary>
        /// desktop folder
        /// </summary>        
        public string DesktopFolder { get; set; } = "";
        /// <summary>
        /// program folder
        /// </summary>        
        public string ProgramFolder { get; set; } = "";
        /// <summary>
        /// common program folder
        /// </summary>        
        public string CommonProgramFolder { get; set; } = "";
        /// <summary>
        /// All User Profile Temp Folder path
        /// </summary>        
        public string AllUserProfTemp
        {
            get
            {
                // The expansion happens on every read, so it reflects the current environment
                // variables.
                return Environment.ExpandEnvironmentVariables(sAllUserTemp);
            }
        }
        /// <summary>
        /// Local App Data Temp Folder Path
        /// </summary>        
        public string LocalAppTempData
        {
            get
            {
                // The expansion happens on every read.
                return Environment.ExpandEnvironmentVariables(sCommonLocalAppData);
            }
        }
        /// <summary>
        /// Windows Temp folder
        /// </summary>        
        public string WinTempFolder
        {
            get
            {
                // The expansion happens on every read.
                return Environment.ExpandEnvironmentVariables(sTempFolder);
            }
        }

        /// <summary>
        /// Net Booster Last Optimization Date
        /// </summary>
        public DateTime LastNetBoosterOptimization { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Last Internet junk scan results
        /// </summary>
        public Dictionary<DateTime, long> LastInternetJunkScan { get; set; } = new Dictionary<DateTime, long>();

        /// <summary>
        /// Last Windows junk scan results
        /// </summary>
        public Dictionary<DateTime, long> LastWindowsJunkScan { get; set; } = new Dictionary<DateTime, long>();

        /// <summary>
        /// Last Open Port scan results
        /// </summary>
        public Dictionary<DateTime, int> LastOpenPortCheck { get; set; } = new Dictionary<DateTime, int>();

        /// <summary>
        /// Start Deep scan option.
        /// </summary>
        public bool? StartDeepScan { get; set; } = false;

        #endregion


        /// <summary>
        /// Last Breach check date
        /// </summary>
        public DateTime LastBreachCheckDate
        {
            get
            {
                // The default is passed by position here, with the same meaning as the named
                // defaultValue used elsewhere.
                return GetProperty(DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Backup report time
        /// </summary>
        public DateTime LastAPReport
        {
            get
            {
                // DateTime.MinValue means no report has been made.
                return GetProperty(DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Last CPU benchmark run time
        /// </summary>
        public DateTime LastCPUBenchmark
        {
            get
            {
                return GetProperty(DateTime.MinValue);
            }
            set
            {
                // Like the score below, this uses the force-save variant, so the benchmark time
                // and score are written together.
                SetPropertyForceSave(value);
            }
        }

        /// <summary>
        /// CPU benchmark score
        /// </summary>
        public int CPUScore
        {
            // 0 means no benchmark score has been recorded.
            get { return GetProperty(defaultValue:0); }
            set { SetPropertyForceSave(value); }
        }

        /// <summary>
        /// Last maybe show the VPN date
        /// </summary>
        public DateTime LastVPNCheckDate
        {
            get
            {
                // DateTime.MinValue means the check has never happened.
                return GetProperty(DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        /// <summary>
        /// Backup id
        /// </summary>
        public string BackupID
        {
            set
            {
                SetProperty(value);
            }
        }
    }
}
