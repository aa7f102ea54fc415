/*
 * Provides one lazily created Controller that arms a one-shot timer to raise CheckForUpdates,
 * applies the browser emulation fix, launches external programs one at a time, and exposes
 * process-wide static flags. The constructor runs on the first access to Instance and sets
 * IsHintsSupported. Initialize then starts the timer unless IsActiveCare is set. Dispose stops
 * whatever timers remain.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Timers;
using Newtonsoft.Json.Linq;
using talnenia.EntitlementDefinitions;
using Entitlements = talnenia.EntitlementDefinitions.Entitlements;
using talnenia.Common;

namespace talnenia.Controller
{
    public sealed class Controller : IDisposable
    {
        #region Variables

        public static bool IsDebugLog = false;
        public static bool IsActiveCare = false;
        public static string MachineID = "";
        public static bool IsUpdating = false;
        public static bool IsScanMode = false;
        public static JArray LastRecommendations = null;
        public static bool IsBetaVersion = false;
        public static bool IsHintsSupported = false;
        public static bool IsDashBoardDisplayed = true;
        public static DateTimeFormatInfo BackupDateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;

        public delegate void CheckForUpdatesDelegate();
        public event CheckForUpdatesDelegate CheckForUpdates;

        /// <summary>
        /// Culture Specific Formatting information
        /// </summary>
        public static DateTimeFormatInfo DateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
        private static Object _lockProcessExe = new Object();

        #endregion

        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the private constructor once, on the
        /// first Instance access.
        /// </summary>
        private static readonly Lazy<Controller> lazy =
            new Lazy<Controller>(() => new Controller());

        public static Controller Instance { get { return lazy.Value; } }

        private Controller()
        {
            int embValue = BrowserHelper.GetEmbVersion();
            // Hints require the lower-cased installed UI culture name to equal the configured
            // language and an emulation value above 9000. From GetEmbVersion, version 9 gives 9999
            // and qualifies, while version 8 gives 8888 and does not.
            IsHintsSupported = System.Globalization.CultureInfo.InstalledUICulture.Name.ToLower().Equals(SMCommon.Properties.Annotations.ProductLanguageValue) && embValue > 9000;
        }
        #endregion

        #region Core Methods

        public void Initialize(string applicationName, bool getEntitlement = false)
        {
            try
            {
                if (!IsActiveCare)
                {
                    // The feature value is treated as seconds and multiplied by 1000 to get the
                    // timer's milliseconds. Zero or a negative value falls back to 60, which is
                    // one minute.
                    int updateintervalValue = EntitlementController.GetFeatureValue<int>(Entitlements.EntitlementFeatureType.SM_UpdateCheckInterval, 0);
                     if(updateintervalValue <= 0)
                        updateintervalValue = 60;

                    _timer = new System.Timers.Timer(updateintervalValue * 1000); //update interval check
                    _timer.Elapsed += OnTimedEvent;
                    _timer.Start();
                } 
                // This runs whether or not the timer was created, and an exception from either
                // step is logged rather than thrown.
                BrowserHelper.FixBrowserVersion();              
            }
            catch (Exception ex)
            {   
                Logging.Log(ex, Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.Medium);
            }
        }
        #endregion
        #region Timers

        System.Timers.Timer _timer;
        System.Timers.Timer _autoScanActionTimer;

        void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // A null timer means the update check has already run, so a late Elapsed does nothing.
            if (_timer == null)
                return;
            try
            {
                // Stopping, unsubscribing and disposing the timer before raising the event makes
                // each Initialize raise CheckForUpdates at most once.
                _timer.Stop();
                _timer.Elapsed -= OnTimedEvent;
                _timer.Dispose();
                _timer = null;

                // The event is copied to a local so that a subscriber removing itself cannot null
                // it between the check and the call. Handler exceptions are swallowed by the catch
                // below.
                CheckForUpdatesDelegate checkForUpdates = CheckForUpdates;
                checkForUpdates?.Invoke();
            }
            catch
            {
            }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Launch the specified applications
        /// </summary>
        /// <param name="executable"> Applicaiton path</param>
        /// <param name="param">Arguments</param>
        public void StartAnApp(string executable, string param, bool waitToFinish = false)
        {
            // The lock serializes launches from different threads; with waitToFinish the call
            // returns once the process has exited.
            lock (_lockProcessExe)
            {
                try
                {
                    using Process possibleElevatedProcess = Process.Start(new ProcessStartInfo(executable, param) { WindowStyle = ProcessWindowStyle.Normal, Verb = "open" });
                    if (waitToFinish)
                    {
                        // Process.Start can return null when no new process is created, hence the
                        // null-conditional wait.
                        possibleElevatedProcess?.WaitForExit();
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged with the executable and arguments and is not rethrown,
                    // so callers do not learn that the launch failed.
                    Logging.Log(CommonUtil.GetCurrentMethodName() + SMCommon.Properties.Annotations.FailedToStartApp + executable + SMCommon.Properties.Annotations.WithArgument + param, ex, Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.Medium, false);
                }
            }
        }
        #endregion Methods
        #region Dispose

        public void Dispose()
        {
            // Each timer is released in its own try block, so a failure on the first does not skip
            // the second. Setting _timer to null also makes a later OnTimedEvent return early.
            try
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Dispose();
                    _timer = null;
                }
            }
            catch { }

            try
            {
                if (_autoScanActionTimer != null)
                {
                    _autoScanActionTimer.Stop();
                    _autoScanActionTimer.Dispose();
                    _autoScanActionTimer = null;
                }
            }
            catch { }
        }
        #endregion
    }
}
