/*
 * Decides which event-based toasters to show and launches an external executable to display them,
 * one at a time. ProcessToasters loads history from ToolData, the saved queue from AppData and the
 * last display time, then runs ShowEventsToasters on a background thread and waits on _mre for up
 * to ToasterGroupInterval hours. That thread first queues EBTDisplayObject entries: definitions
 * from ToasterList that pass CheckIfHideEventToasters, then scan-overdue and NetBooster-overdue
 * events, each written through EventLogger before the lookup. It then shows each queued entry that
 * is due and whose minimum interval since the last toaster has passed, records shown ones in
 * _history, and saves queue and history as JSON after each change. The queue list is guarded by
 * _toasterQueueThreadLock and its persistence by _toasterQueueLock.
 */
using talnenia.Common;
using talnenia.Common.Settings;
using talnenia.Controller;
using talnenia.EntitlementDefinitions.EventsToasters;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static talnenia.Common.Logging;

namespace SMCommon.EventToasters
{
    /// <summary>
    /// One shared instance is reached through Instance; the private constructor logs product events
    /// once and starts with empty definition and history lists.
    /// </summary>
    public class EToasterProcessor
    {
        #region - MEMBERS -
        /// <summary>
        /// Records of displayed toasters, newest first because AddToHistoryList inserts at index 0;
        /// loaded from ToolData.EBTHistory and written back by SaveHistory.
        /// </summary>
        private List<EToastersHistoryRecord> _history;
        /// <summary>
        /// Minutes required between two toasters. At initialization a value that is not positive is
        /// replaced by EntitlementController.EventsReportingMinInterval, then by 1, and
        /// ProcessingEventToasters raises it to at least 480 once a previous display time exists.
        /// </summary>
        private int _minimumToasterInterval;
        /// <summary>
        /// Set by the first EBTDisplayObject built in GetToasterDisplayable_ObjectInformation;
        /// nothing shown resets it, so for the life of the singleton only that first object skips
        /// the minimum-interval delay.
        /// </summary>
        private bool _FirstEventShow = false;
        private static EToasterProcessor _eToasterProcessor;
        /// <summary>
        /// Cursor over ToasterList for the QueueEventToasters loop; reset to 0 before each pass.
        /// </summary>
        private int _eventIndex;
        private InstalledProduct _productInstalled = InstalledProduct.None;

        private List<EToastersHistoryRecord> _toasterHistory = new List<EToastersHistoryRecord>();
        /// <summary>
        /// Last toaster display time read through CommonUtil; DateTime.MinValue means none is
        /// recorded, and in that case ProcessingEventToasters skips the interval check.
        /// </summary>
        private DateTime _lastToasterTime;

        /// <summary>
        /// Hours ProcessToasters waits for the worker thread; reset to 24 at initialization when
        /// not positive.
        /// </summary>
        private int _toastersGroupInterval = 24;
        private string _eventDefinitionString = string.Empty;
        private string _productGUID = "";

        /// <summary>
        /// Signalled by the worker thread in ShowEventsToasters to release ProcessToasters from its
        /// wait.
        /// </summary>
        private ManualResetEvent _mre = new ManualResetEvent(false);
        private static CancellationTokenSource _cts = new CancellationTokenSource();
        private static CancellationToken _token = _cts.Token;

        /// <summary>
        /// Serializes writes of the queue JSON to AppData in SaveEBTList and DeleteEBTList.
        /// </summary>
        private static object _toasterQueueLock = new object();
        /// <summary>
        /// Guards _toastertoDisplay itself. AddEventToastObjectToList and IsDisplayableButNotShown
        /// call SaveEBTList while holding it, so the lock order is this one first and
        /// _toasterQueueLock second; taking them the other way round elsewhere could deadlock.
        /// </summary>
        private static object _toasterQueueThreadLock = new object();

        /// <summary>
        /// Full path of the executable that displays a toaster; empty when it was found in neither
        /// location, which makes ShowEBTToaster return false.
        /// </summary>
        private string _activeSyncPath = string.Empty;
        private string _argActiveSync = string.Empty;
        /// <summary>
        /// Queue of toasters waiting to be shown, restored from AppData.EBTQueueItems and saved
        /// back as JSON after each change; AddEventToastObjectToList keeps at most one entry per
        /// EventId.
        /// </summary>
        private List<EBTDisplayObject> _toastertoDisplay = new List<EBTDisplayObject>();

        /// <summary>
        /// CheckAndLogSMSCUEvents runs before the lists are created, so it must not depend on
        /// ToasterList or _history.
        /// </summary>
        private EToasterProcessor()
        {
            CheckAndLogSMSCUEvents();
            ToasterList = new List<EToastersEvent>();
            _history = new List<EToastersHistoryRecord>();
        }

        public List<EToastersEvent> ToasterList { get; set; }
        /// <summary>
        /// Creates the instance on first access and returns that same object on later accesses.
        /// </summary>
        public static EToasterProcessor Instance
        {
            get
            {
                if (_eToasterProcessor == null)
                    _eToasterProcessor = new EToasterProcessor();

                return _eToasterProcessor;
            }
        }

        /// <summary>
        /// Read at queue time for display delays and at show time for spacing; the clamping rules
        /// are on _minimumToasterInterval.
        /// </summary>
        public int MinimumToasterInterval
        {
            get { return _minimumToasterInterval; }
            set { _minimumToasterInterval = value; }
        }

        public int ToasterGroupInterval
        {
            get
            {
                return _toastersGroupInterval;
            }
            set
            {
                _toastersGroupInterval = value;
            }
        }

        /// <summary>
        ///  Default last scan days check is 7 days
        /// </summary>
        /// 
        private int _lastScanDaysCheck = 7;
        /// <summary>
        /// QueueOneTimeEventToasters overwrites this with 2 when the active product is SMFREE, and
        /// it then stays 2 for this instance.
        /// </summary>
        public int LastScanDaysCheck
        {
            get { return _lastScanDaysCheck; }
            set { _lastScanDaysCheck = value; }
        }

        /// <summary>
        /// Default last NetBooster check is 30 days (a month)
        /// </summary>
        /// 
        private int _lastNBDaysCheck = 30;
        /// <summary>
        /// Compared against whole days since UserData.LastNetBoosterOptimization in
        /// QueueOngoingEventToasters.
        /// </summary>
        public int LastNBDaysCheck
        {
            get { return _lastNBDaysCheck; }
            set { _lastNBDaysCheck = value; }
        }

        #endregion

        #region - PRIVATE METHODS -

        /// <summary>
        ///  This method is called to initialize data
        /// </summary>
        private void InitializeToasters()
        {
            // Clearing _history before the load means an empty ToolData.EBTHistory leaves no
            // records from an earlier run in memory.
            Log("Inside Initialize Toasters", Category.Info);

            // read from setting!
            _history.Clear();

            // History is stored in the tool data, NOT in the registry
            GetEventsHistoryFromJson();

            // get the data from  product settings file....

            if (_minimumToasterInterval <= 0)
            {
                // Example: a configured 0 becomes the entitlement value; if that is also 0 or
                // negative, the next check sets 1 minute.
                _minimumToasterInterval = EntitlementController.EventsReportingMinInterval;
            }

            // last safe guard!
            if (_minimumToasterInterval <= 0)
            {
                _minimumToasterInterval = 1;
            }

            if (_toastersGroupInterval <= 0)
            {
                _toastersGroupInterval = 24;
            }

            _eventIndex = 0;

            _argActiveSync = CommonConstants.EventsTriggered;

            // Must run before the path lookup, because it sets the _productGUID used to find the
            // install folder.
            GetInstalledProduct();

            // Looks next to the application first; if the file is missing there, tries the
            // installed product's folder, and clears the path when neither exists.
            _activeSyncPath = Path.Combine(SMConstants.AppLocation, TalneniaFolderPaths.ActiveSyncExecutableName);

            if (!File.Exists(_activeSyncPath))
            {
                _activeSyncPath = Path.Combine(CommonUtil.GetInstalledProductPath("", _productGUID), TalneniaFolderPaths.ActiveSyncExecutableName);
            }

            if (!File.Exists(_activeSyncPath))
            {
                _activeSyncPath = string.Empty;
            }

            // Restores the queue saved by an earlier run so toasters not yet shown are still
            // considered, and AddEventToastObjectToList will skip any event id already present in
            // it.
            GetUnDismissedAppDataEvent();

            // Read last toaster display time from file
            _lastToasterTime = CommonUtil.ReadLastToasterDisplayDateTime();
        }

        /// <summary>
        /// Only the SystemCheckup value is assigned here, after a successful registry lookup;
        /// otherwise _productInstalled keeps its current value, which starts as None.
        /// </summary>
        private void GetInstalledProduct()
        {
            string progName;
            string scuName;

            if (CommonUtil.GetSCUProductPropertiesFromRegistry(out progName, out scuName))
            {
                _productInstalled = InstalledProduct.SystemCheckup;
            }

            string _logNameProduct = string.Empty;

            // Cleared first, so any product other than the two handled leaves it empty and the
            // fallback path in InitializeToasters is built from GetInstalledProductPath with an
            // empty GUID.
            _productGUID = "";

            switch (_productInstalled)
            {
                case InstalledProduct.SystemCheckup:
                    _productGUID = SmartUpdaterConstants.SCUUninstallGUID;
                    _logNameProduct = "SCU";
                    break;

                case InstalledProduct.SystemMechanic:
                    _productGUID = SmartUpdaterConstants.SMUninstallGUID;
                    _logNameProduct = "SM";
                    break;

                default:

                    break;
            }

            Log("Toastmanager for " + _logNameProduct, Category.Info);

        }
        /// <summary>
        /// Writes the entries returned by CommonUtil.CheckAndLogEvents as an INFO_E1 event only
        /// when no entry exists yet for event id 9000 or when that latest entry's message differs;
        /// a null result writes nothing, so repeated runs do not log the same content twice.
        /// </summary>
        private void CheckAndLogSMSCUEvents()
        {
            var smOrscuEventLogEntries = CommonUtil.CheckAndLogEvents();

            if (smOrscuEventLogEntries == null)
            {
                // do nothing
            }
            else
            {

                // check the most recent old event , to determine whether it is recent or not!
                var latestBeforeEvent = CommonUtilEventsHelper.GetMostRecentEventLogEntry(9000L);

                if (latestBeforeEvent != null)
                {
                    var stringValue = latestBeforeEvent.Message;

                    // Only the first element's string is compared, so a change confined to later
                    // elements does not produce a new entry.
                    var newValue = smOrscuEventLogEntries[0].ToString();

                    if (!stringValue.Equals(newValue))
                    {
                        // if defferent then log it !!
                        EventLogger.EventLogEntry(MessagesSource.esProductsGeneral, MessagesIds.INFO_E1, smOrscuEventLogEntries);

                    }
                }
                else
                {
                    // log it , because it is a brad new event, so it can pass the checking ..
                    EventLogger.EventLogEntry(MessagesSource.esProductsGeneral, MessagesIds.INFO_E1, smOrscuEventLogEntries);

                }


            }

        }

        /// <summary>
        /// Definitions come from _eventDefinitionString when it is set, otherwise from
        /// EntitlementController.ToasterEventDefinitions; when both are empty ToasterList keeps its
        /// previous contents, an empty list after construction.
        /// </summary>
        private void LoadEToastersEventDefinitions()
        {
            Log("Inside LoadEToastersEventDefinitions method", Category.Info);

            if (!string.IsNullOrEmpty(_eventDefinitionString))
            {
                Log("Loading Toasters definition from server ", Category.Debug);
                ToasterList = JsonConvert.DeserializeObject<List<EToastersEvent>>(_eventDefinitionString);

            }
            else
            {
                Log("Loading defualt local edt.json !!! ", Category.Info);

                if (!string.IsNullOrEmpty( EntitlementController.ToasterEventDefinitions.ToString()))
                {
                    ToasterList = JsonConvert.DeserializeObject<List<EToastersEvent>>
                    (EntitlementController.ToasterEventDefinitions.ToString());
                }
            }

            // Sort uses EToastersEvent's own comparison, and its order decides the evaluation
            // order in QueueEventToasters.
            ToasterList.Sort();
            // Logs every definition's scheduling fields in their sorted order.
            ToasterList.ForEach(e => Log("EventID: " + e.EventId + " OrderID: " + e.OrderId + " Blackout Period: " + e.BlackoutPeriod + " Delayed: " + e.Delayed + " IsEnabled: " + e.IsEnabled + " IsRecursive: " + e.IsRecursive + " RecheckConditionBeforeDisplay: " + e.RecheckConditionBeforeDisplay, Category.Info));

        }


        /// <summary>
        /// Replaces _toastertoDisplay only when the saved JSON yields a non-empty list; an empty or
        /// absent value keeps the in-memory queue, and JSON that fails to parse is logged and
        /// leaves it unchanged.
        /// </summary>
        private void GetUnDismissedAppDataEvent()
        {
            lock (_toasterQueueThreadLock)
            {
                try
                {
                    List<EBTDisplayObject> eventsQueue = new List<EBTDisplayObject>();
                    string savedEventsQueue = AppData.EBTQueueItems;

                    if (!string.IsNullOrEmpty(savedEventsQueue))
                    {
                        eventsQueue = JsonConvert.DeserializeObject<List<EBTDisplayObject>>(savedEventsQueue);
                    }

                    if (eventsQueue != null && eventsQueue.Count > 0)
                    {
                        _toastertoDisplay = eventsQueue;

                    }
                }


                catch (Exception ex)
                {
                    Log("Error thrown in GetDimissedAppDataEvent()." + ex.Message, Category.Info);
                }
            }
        }

        #endregion
        /// <summary>
        /// This method is called to read the toaster history from the tool data, convert the json FROM string
        /// and store it to _history.
        /// </summary>
        public void GetEventsHistoryFromJson()
        {
            // When ToolData.EBTHistory is empty _history is left as it is; InitializeToasters
            // clears it beforehand, TestGetToasterHistoryRecords does not.
            if (!string.IsNullOrEmpty(ToolData.EBTHistory))
            {
                this._history = JsonConvert.DeserializeObject<List<EToastersHistoryRecord>>(ToolData.EBTHistory);
                Log("Loading toaster history", Category.Info);

            }
            else
            {
                Log("No toaster history exist", Category.Info);
            }

        }

        /// <summary>
        /// Blocks the caller until the worker signals _mre or ToasterGroupInterval hours pass, 24
        /// with the default. A timeout does not stop the background thread, which can still show
        /// toasters after this method returns.
        /// </summary>
        public void ProcessToasters()
        {
            Log("Enter ProcessEventsToasters", Category.Info);

            InitializeToasters();

            //  run ShowEventsToasters() in its own thread (because it may contain Sleep)
            var processeventThread = new Thread(ShowEventsToasters);
            // A background thread does not keep the process alive if the application exits while
            // it sleeps or waits on a toaster process.
            processeventThread.IsBackground = true;
            processeventThread.Start();

            // the main thread will continue to process some functions ..
            TimeSpan idleWaitTimeSpan = new TimeSpan(ToasterGroupInterval, 0, 0);
            _mre.WaitOne(idleWaitTimeSpan);

            Log("Leave  ProcessEventsToasters", Category.Info);
        }

        #region - potential clean up -

        /// <summary>
        /// Queuing must finish before processing, because ProcessingEventToasters takes its
        /// snapshot of _toastertoDisplay once at its start. That method is async void but runs its
        /// whole loop before its only await, so the queue work is done when it returns here.
        /// </summary>
        private void ShowEventsToasters()
        {
            QueueEventToasters();
            ProcessingEventToasters();

            Log("End ShowEventsToasters()", Category.Info);

            // Set only after both processing steps finish. An exception that escapes
            // QueueEventToasters would leave ProcessToasters waiting for the full timeout.
            _mre.Set();
        }

        /// <summary>
        /// On an expired service no normal queuing happens: if a toaster was shown in the last 24
        /// hours the method returns, otherwise an expiry event is logged and a fixed toaster for
        /// the matching product is shown directly through ShowEBTToaster, bypassing the queue, the
        /// history checks and the minimum interval.
        /// </summary>
        private void QueueEventToasters()
        {
            _eventIndex = 0;

            // Fault tolerance!
            if (EntitlementController.IsServiceExpired)
            {
                _lastToasterTime = CommonUtil.ReadLastToasterDisplayDateTime();
                // Example: last display at 09:00 and now 20:00 the same day gives 09:00 later than
                // 20:00 minus 24 hours, so the method returns without showing anything.
                if (_lastToasterTime > DateTime.Now.AddHours(-24))
                {
                    Log("Toasters suppressed because expired and shown within the last 24 hours.", Category.Info);
                    return;
                }

                // Create event to log in Event Viewer
                if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SM))
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SM_LICENSE_EXPIRED, null);

                    EBTDisplayObject et = new EBTDisplayObject
                    {
                        DisplayDateTime = DateTime.Now,
                        Displayed = false,
                        EventId = "9019",
                        HintId = "4100",
                        HistoryRecords = null,
                        OrderId = 0,
                        Priority = 0
                    };
                    ShowEBTToaster(et);
                }

                if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SMP))
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SMP_LICENSE_EXPIRED, null);

                    EBTDisplayObject et = new EBTDisplayObject
                    {
                        DisplayDateTime = DateTime.Now,
                        Displayed = false,
                        EventId = "9029",
                        HintId = "4185",
                        HistoryRecords = null,
                        OrderId = 0,
                        Priority = 0
                    };
                    ShowEBTToaster(et);
                }

                if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SMUD, StringComparison.OrdinalIgnoreCase))
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SMUD_LICENSE_EXPIRED, null);

                    EBTDisplayObject et = new EBTDisplayObject
                    {
                        DisplayDateTime = DateTime.Now,
                        Displayed = false,
                        EventId = "9037",
                        HintId = "11261",
                        HistoryRecords = null,
                        OrderId = 0,
                        Priority = 0
                    };
                    ShowEBTToaster(et);
                }
                return;
            }

            // Walks ToasterList in its sorted order. Entries rejected by CheckIfHideEventToasters
            // are skipped without delay; each accepted one is built into a display object, queued
            // when not null, and followed by a one-second pause.
            while (_eventIndex < ToasterList.Count)
            {
                var tC = ToasterList[_eventIndex];

                if (!CheckIfHideEventToasters(tC))
                {
                    _eventIndex++;
                    continue;
                }
                else
                {
                    EToastersEvent toasterEvent = ToasterList[_eventIndex];

                    // Returns null unless a recent log entry exists for the event id, so a
                    // definition that passes the history checks is still not queued until its
                    // event has been logged.
                    var et = GetToasterDisplayable_ObjectInformation(toasterEvent);

                    if (et == null)
                    {
                        Log("Not Toaster Eligable for EVent ID = " + toasterEvent.EventId + " , So we need to move to the next toaster in the toaster list ", Category.Info);
                    }
                    else
                    {
                        // Add to toaster record list...
                        AddEventToastObjectToList(et);

                        Log("Event ID = " + toasterEvent.EventId + " Has Added to EBT List ", Category.Info);
                    }

                    _eventIndex++;

                    // a little delay between two events ?
                    Thread.Sleep(1000);
                }
            }

            // Runs after the definition loop, so these entries get later display times, and
            // AddEventToastObjectToList drops them when the loop already queued the same event id.
            QueueOneTimeEventToasters();

            QueueOngoingEventToasters();
        }

        // One-time events
        private void QueueOneTimeEventToasters()
        {
            // GET SCAN DATE BY PRODUCTS

            int lastScanningType = 0;

            // The chain below sets one flag per known product; an unmatched product leaves all
            // false and lastScanningType 0, so the overdue check still runs on LastAnalyzeRunTime
            // but no event log entry is written and the lookup searches for event id 0.
            bool isSMPro = false;
            bool isSCU = false;
            bool isSM = false;
            bool isSMUDorSMRT = false;
            bool isSMFREE = false;

            if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SMP, StringComparison.OrdinalIgnoreCase))
            {
                lastScanningType = CommonConstants.SMP_LAST_SCANNED_ID;
                isSMPro = true;
            }
            else if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SMUD, StringComparison.OrdinalIgnoreCase))
            {
                // SMUD shares the SMP scan id and, further down, the SMP_LAST_SCANNED message.
                lastScanningType = CommonConstants.SMP_LAST_SCANNED_ID;
                isSMUDorSMRT = true;
            }
            else if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SM, StringComparison.OrdinalIgnoreCase))
            {
                lastScanningType = CommonConstants.SM_LAST_SCANNED_ID;
                isSM = true;
            }
            else if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SCU, StringComparison.OrdinalIgnoreCase))
            {
                lastScanningType = CommonConstants.SCU_LAST_SCANNED_ID;
                isSCU = true;
            }
            else if (EntitlementController.ActiveProduct.ProductId.Equals(CommonConstants.ProductId_SMFREE, StringComparison.OrdinalIgnoreCase))
            {
                lastScanningType = CommonConstants.SM_FREE_LAST_SCAN;
                // SMFREE also reads its own scan time, UserData.LastSMFreeAnalyzeRunTime, in the
                // checks below.
                LastScanDaysCheck = 2;
                isSMFREE = true;
            }

            bool isFreeScanNull;

            if (isSMFREE)
            {
                // DateTime.MinValue marks a product never scanned; that case counts as overdue
                // without any day check.
                isFreeScanNull = UserData.LastSMFreeAnalyzeRunTime == DateTime.MinValue;
            }
            else
            {
                isFreeScanNull = UserData.LastAnalyzeRunTime == DateTime.MinValue;
            }

            // Check scan dates ...
            bool needPushSMSCUScanningEvent = false;

            if (!isFreeScanNull)
            {
                //check the lastsmanalyzerun time, if lastscan > LastScanDaysCheck.. -> show toaster only when not  is null

                DateTime lastScanTime;
                if (isSMFREE)
                {
                    lastScanTime = UserData.LastSMFreeAnalyzeRunTime;
                }
                else
                {
                    lastScanTime = UserData.LastAnalyzeRunTime;
                }

                // TimeSpan.Days counts whole days only. With the default 7, a scan 7 days 3 hours
                // ago gives 7 and is overdue, while 6 days 23 hours ago gives 6 and is not.
                if ((DateTime.Now - lastScanTime).Days >= LastScanDaysCheck)
                {

                    needPushSMSCUScanningEvent = true;
                }
            }

            if (isFreeScanNull || needPushSMSCUScanningEvent)
            {
                dynamic eventlogValue = new System.Dynamic.ExpandoObject();

                // The text comes from the same scan time that the overdue check used.
                eventlogValue.LastScanTime = isFreeScanNull ? CommonConstants.NeverRun_Display : (isSMFREE ? UserData.LastSMFreeAnalyzeRunTime : UserData.LastAnalyzeRunTime).ToString();

                if (!isFreeScanNull)
                {
                    // Counts and status come from UserData only after a real scan; a never-scanned
                    // product reports zeros and the never-run text.
                    eventlogValue.TotalActionableItemsFound = UserData.TotalItemsScanned;
                    eventlogValue.TotalProblemsFound = UserData.TotalProblems;
                    eventlogValue.Status = UserData.SystemScanStatus;
                }
                else
                {
                    eventlogValue.TotalActionableItemsFound = 0;
                    eventlogValue.TotalProblemsFound = 0;
                    eventlogValue.Status = CommonConstants.NeverRun_Display;
                }

                // The event is logged before the toaster lookup, because
                // GetToasterDisplayable_ObjectInformation returns null unless it finds a recent
                // log entry for the event id.
                if (isSM)
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SM_SCAN_REQUIRED, eventlogValue);
                }
                else if (isSMPro)
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SMP_LAST_SCANNED, eventlogValue);
                }
                else if (isSMUDorSMRT)
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SMP_LAST_SCANNED, eventlogValue);
                }
                else if (isSCU)
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SCU_LAST_SCANNED, eventlogValue);
                }
                else if (isSMFREE)
                {
                    EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SM_FREE_SCAN_REQUIRED, eventlogValue);
                }

                // START PROCESSING TOASTER
                var toasterEvent = ToasterList.Where(w => w.EventId == lastScanningType).FirstOrDefault();
                EBTDisplayObject et = null;

                // This path does not pass through CheckIfHideEventToasters, so only IsEnabled and
                // the log entry decide eligibility; a missing definition and an ineligible one
                // both end at the null check below.
                if (toasterEvent != null)
                {
                    et = GetToasterDisplayable_ObjectInformation(toasterEvent);
                }

                if (et == null)
                {
                    Log("Not Toaster Eligable for EVent ID = " + lastScanningType + " , So we need to move to the next toaster in the toaster list ", Category.Info);
                    return;
                }

                AddEventToastObjectToList(et);

                Log("Event ID = " + toasterEvent.EventId + " Has Added to EBT List ", Category.Info);
            }
        }

        // Ongoing events
        private void QueueOngoingEventToasters()
        {
            // Same pattern as the scan check, applied to the NetBooster time with LastNBDaysCheck.
            // Example with the default 30: an optimization 30 days 1 hour ago gives Days 30 and is
            // overdue.
            DateTime lastNetbooster = UserData.LastNetBoosterOptimization;
            bool isNBNull = UserData.LastNetBoosterOptimization == DateTime.MinValue;
            bool neededPushNBReboostEvent = false;

            if (!isNBNull)
            {
                //check the last net boosher time, if last net booster > LastNBDaysCheck.. -> show toaster only when not  is null
                if ((DateTime.Now - lastNetbooster).Days >= LastNBDaysCheck)
                {
                    neededPushNBReboostEvent = true;
                }
            }

            if (isNBNull || neededPushNBReboostEvent)
            {
                dynamic eventlogValue = new System.Dynamic.ExpandoObject();
                eventlogValue.LastNBTime = isNBNull ? CommonConstants.NeverRun_Display : lastNetbooster.ToString();

                // Logged for any active product, unlike the product-specific scan messages.
                EventLogger.EventLogEntry(MessagesSource.enSystemMechanic, MessagesIds.SMP_NETBOOSTERCHECK, eventlogValue);

                // START TOASTER EVENT PROCESSING
                var toasterEvent = ToasterList.Where(w => w.EventId == 1208).FirstOrDefault();
                // Uses the fixed definition with event id 1208; it must exist and be enabled, and
                // a log entry for it must be found.
                EBTDisplayObject et = toasterEvent == null ? null : GetToasterDisplayable_ObjectInformation(toasterEvent);

                if (et == null)
                {
                    Log("Not Toaster Eligable for EVent ID = " + 1208 + " , So we need to move to the next toaster in the toaster list ", Category.Info);
                    return;
                }

                AddEventToastObjectToList(et);

                Log("Event ID = " + toasterEvent.EventId + " Has Added to EBT List ", Category.Info);
            }
        }
        #endregion

        #region - async/multithreaded/process handling -
        /// <summary>
        /// This method processes ALL EBTs currently in the queue.
        /// </summary>
        private async void ProcessingEventToasters()
        {
            try
            {
                // Works on a snapshot taken under _toasterQueueThreadLock, so entries added
                // concurrently are not seen in this pass. The snapshot holds the same objects as
                // _toastertoDisplay, so setting Displayed here is what SaveEBTList writes. Any
                // exception is logged and ends the pass.
                var tempToasterDisplayList = new List<EBTDisplayObject>();

                lock (_toasterQueueThreadLock)
                {
                    // Earliest due first; OrderId breaks ties between entries with the same
                    // display time.
                    tempToasterDisplayList = _toastertoDisplay.OrderBy(x => x.DisplayDateTime).ThenBy(x => x.OrderId).ToList();
                }


                foreach (var e in tempToasterDisplayList)
                {
                    if (e != null)
                    {
                        if (e.Displayed == false)
                        {

                            //re-get the minimum toaster interval
                            _lastToasterTime = CommonUtil.ReadLastToasterDisplayDateTime();

                            // The time is reread for each entry so that a display time written
                            // while this loop runs is taken into account.
                            if (_lastToasterTime != DateTime.MinValue)
                            {
                                // Example: an interval of 60 with a last display at 10:00 is
                                // raised to 480, so nothing is shown before 18:00. The raised
                                // value stays in the field and also sets delays for entries built
                                // in later runs, since InitializeToasters replaces only values
                                // that are not positive.
                                if (_minimumToasterInterval < 480)
                                {
                                    Log("In ProcessingEventToasters methods - Minimum toaster interval is less than 480 mins (8hrs), it is " + _minimumToasterInterval + " mins, so the value must be changed to 480. ", Category.Debug);

                                    _minimumToasterInterval = 480;
                                }

                                DateTime lastToasterInterval = _lastToasterTime.AddMinutes(_minimumToasterInterval);

                                // Both conditions must hold; an entry that is not yet due stays
                                // queued and is retried on a later run, not later in this pass.
                                if ((DateTime.Now >= e.DisplayDateTime) && (DateTime.Now >= (lastToasterInterval)))
                                {
                                    bool result = ShowEBTToaster(e);

                                    // Displayed is set only on a true result; a false one (a
                                    // ToasterManager process running, no executable, exit code 1
                                    // or 7) leaves the entry queued.
                                    if (result == true)
                                    {
                                        e.Displayed = true;

                                        SaveEBTList();
                                    }
                                }
                                else
                                {
                                    Log("In ProcessingEventToasters methods - Show toaster when reaching minimum toaster interval: " + lastToasterInterval, Category.Info);

                                }

                            }
                            else
                            {
                                // With no recorded display time only the entry's own
                                // DisplayDateTime is checked, so the first toaster ever shown is
                                // not held back by the interval.
                                if (DateTime.Now >= e.DisplayDateTime)
                                {
                                    bool result = ShowEBTToaster(e);

                                    if (result == true)
                                    {
                                        e.Displayed = true;

                                        SaveEBTList();
                                    }
                                }
                            }
                        }
                    }

                    // One-second pause after every entry, shown or not.
                    System.Threading.Thread.Sleep(1000);
                }

                // Runs after the loop so it sees the Displayed flags just set.
                ProcessNetBoosterToaster();

                await Task.Delay(1000);
            }

            catch (Exception exception)
            {
                Log("1000238 : ProcessingEventToasters() ", exception, Category.Exception, Priority.Medium, false);
            }
        }
        #endregion

        #region - display/queue handling -

        /// <summary>
        /// Launches the display executable with the event id and blocks, polling once a second,
        /// until it exits; the result tells the caller whether to mark the entry displayed.
        /// </summary>
        private bool ShowEBTToaster(EBTDisplayObject evt)
        {
            // SMRT-847 Toaster Reducer - only allow one toaster to display at a time.
            if (Process.GetProcesses().Where(p => p.ProcessName.ToLower().Equals("toastermanager")).FirstOrDefault() != null)
            {
                // The name check lowercases the process name and matches only a process named
                // exactly toastermanager.
                Log("EventLogger:EventLogger_EBT " + ((evt == null) ? "null" : evt.EventId) + " has a ToasterManager process running - return without displaying toaster. ", Category.Info, Priority.Medium);
                return false;
            }

            // The executable path also starts the argument string. Example: path P, trigger
            // argument A and event 1208 give "P A 1208".
            var syncparams = _activeSyncPath + " " + _argActiveSync + " " + evt.EventId;

            Log(syncparams, Category.Info);

            if (string.IsNullOrEmpty(_activeSyncPath))
            {
                Log("InActive sync path does not exist , so we cannot show toaster !!! ", Category.Info);

                return false;
            }

            using Process computerRunning = CommonUtil.OpenWithStartInfo(_activeSyncPath, syncparams);

            if (computerRunning == null)
            {
                return false;

            }

            // Polling keeps this worker thread busy for as long as the toaster process runs.
            while (!computerRunning.HasExited)
            {
                System.Threading.Thread.Sleep(1000);
            }

            int processExitCode = computerRunning.ExitCode;

            // Exit code 0 or any negative code counts as shown: a history record is added and true
            // is returned.
            if (processExitCode > 0)
            {

                bool dismissed = true;

                string logitem = CommonConstants.EventExit + evt.EventId.ToString() + CommonConstants.HintId + evt.HintId + CommonConstants.ExitCode;

                // Code 1 returns false, so the entry stays queued and is retried later.
                if (processExitCode == 1)
                {
                    logitem = logitem + CommonConstants.AlreadyRunning;

                    Log(logitem, Category.Info);

                    return false;
                }

                // Codes 2 to 6, and any code above 7, are logged as warnings and return true, so
                // the caller marks the entry displayed without a history record.
                if (processExitCode == 2)
                    logitem = logitem + CommonConstants.InvalidStatus;

                else if (processExitCode == 3)
                {
                    logitem = logitem + CommonConstants.InvalidStart;
                }

                else if (processExitCode == 4)
                    logitem = logitem + CommonConstants.InvalidEvent;

                else if (processExitCode == 5)
                    logitem = logitem + CommonConstants.MemoryException;

                else if (processExitCode == 6)
                    logitem = logitem + CommonConstants.FileNotFoundException;

                else if (processExitCode == 7)
                {
                    // Code 7 moves the entry 30 days later and returns false; the save keeps the
                    // new time because evt is the same object held in the queue.
                    evt.DisplayDateTime = evt.DisplayDateTime.AddDays(30);
                    SaveEBTList();
                    logitem += CommonConstants.NoEBTConditions;
                    dismissed = false;
                }

                Log(logitem, Category.Warn);

                return dismissed;
            }
            else
            {
                Log("Processed EventLogger_EBT for event: " + evt.EventId, Category.Warn);
                // Only this path adds a history record.
                AddToHistoryList(evt);
                return true;
            }
        }
        /// <summary>
        /// For each given entry, removes the queued entry with the same EventId and DisplayDateTime
        /// and saves the queue when one was removed. The result reflects only the last entry's
        /// removal, and an empty list returns false.
        /// </summary>
        private bool IsDisplayableButNotShown(List<EBTDisplayObject> evt)
        {
            bool isdisplayablenotshown = false;

            lock (_toasterQueueThreadLock)
            {
                evt.ForEach(e =>
                {
                    var etbDisplay = _toastertoDisplay.Where(m => m.EventId == e.EventId && m.DisplayDateTime == e.DisplayDateTime).FirstOrDefault();

                    isdisplayablenotshown = _toastertoDisplay.Remove(etbDisplay);

                    if (isdisplayablenotshown)
                    {
                        Log("Toaster with hintId: " + e.HintId + ", event Id: " + e.EventId + " was created but not shown, maybe because it was disable in edt.json or the conditions of it have changed.", Category.Info);
                        SaveEBTList();
                    }
                });
            }

            return isdisplayablenotshown;
        }

        /// <summary>
        /// Determines whether an EBT is eligible for display.
        /// </summary>
        /// <param name="toasterevent"></param>
        /// <returns></returns>
        private bool CheckIfHideEventToasters(EToastersEvent toasterevent)
        {
            // isEnabled = false? -- Skip it!
            if (!toasterevent.IsEnabled)
            {
                // A disabled definition is rejected before the history is checked.
                Log("EToaster - Toaster eventId = " + toasterevent.EventId.ToString() + " is not enabled !", Category.Info);

                return false;
            }

            // search for EBTHistoryRecord for EBTEvent
            EToastersHistoryRecord historicalevent = GetToastersHistoryRecord(toasterevent.EventId);

            // GetToastersHistoryRecord returns only records with Displayed true, so the Displayed
            // check below always passes when a record is found, and a non-recursive event that was
            // ever shown is never queued again.
            if (historicalevent != null)
            {
                Log(" EventId = " + toasterevent.EventId.ToString() + " Toaster event exists 456456465 !", Category.Info);

                // Previous event found - check if it was already displayed
                if (historicalevent.Displayed)
                {
                    if (!toasterevent.IsRecursive)
                    {
                        Log(" EventId = " + toasterevent.EventId.ToString() + " It has no recursion !", Category.Info);

                        // Already displayed & no recursion - Skip it!
                        return false;
                    }
                }

                // event exists in the historyEvent list, 
                // check if the blackout period of time has expired
                if (!(((DateTime.Now - historicalevent.LastUpdated).TotalHours) > toasterevent.BlackoutPeriod))
                {
                    // within the blackout period the toaster is only shown when its priority is higher than the History record priority
                    // (the priority of toaster events use negtive value)
                    if (Math.Abs(historicalevent.Priority) >= toasterevent.Priority)
                    {
                        // Example: BlackoutPeriod 24 and a last display 10 hours ago puts the
                        // event inside the blackout. A record priority of -3 gives 3, which blocks
                        // an event of priority 2 or 3 but lets priority 4 through; once 24 hours
                        // have passed, priority is not checked.
                        Log(" EventId = " + toasterevent.EventId.ToString() + " toaster event has not reach blackout period - old blackoutPeriod = " + toasterevent.BlackoutPeriod.ToString() + " last shown time = " + historicalevent.LastUpdated.ToString(), Category.Info);

                        // the toaster's blackout period not reach yet, so not display
                        return false;
                    }
                }

                // Reached when the blackout has passed or the event outranks the last record.
                return true;
            }

            // With no displayed record for this id, the definition is accepted.
            Log(" EventId = " + toasterevent.EventId.ToString() + " Toaster event does not exists in the event history , new event for show 1101232@@# ", Category.Info);

            // this is a completely brand new toaster event, then show it !!
            return true;
        }

        /// <summary>
        /// This method is called to check whether a EBT event is eligible for display...
        /// and if so, create an instance of that event (as a EBTDisplayObject).
        /// </summary>
        /// <param name="toasterevent"></param>
        /// <returns></returns>
        private EBTDisplayObject GetToasterDisplayable_ObjectInformation(EToastersEvent toasterevent)
        {
            // Builds a queue entry only when the definition is enabled and
            // GetMostRecentEventLogEntry finds an entry for its event id. The first entry built by
            // this instance is due now, each later one now plus _minimumToasterInterval minutes. A
            // positive Delayed adds its full number of hours when the log entry is younger than
            // that. Example: interval 480, Delayed 6, entry logged 2 hours ago gives due in 14
            // hours; logged 7 hours ago gives due in 8 hours.
            EBTDisplayObject et = null;

            var latestevent = CommonUtilEventsHelper.GetMostRecentEventLogEntry(toasterevent.EventId);
            if (latestevent != null)
            {
                // if we don't need to show the toaster for the event , then don't waste time process it !!
                if (toasterevent.IsEnabled)
                {
                    // SMRT-847 Toaster Reducer - Move EBT testing to ToasterManager

                    // create a event toaster  object
                    et = new EBTDisplayObject();
                    // EventId is stored as a string, and AddEventToastObjectToList compares it as
                    // a string; Priority and HintId are not set here.
                    et.EventId = toasterevent.EventId.ToString();
                    et.OrderId = toasterevent.OrderId;

                    // EBT ignore delay check for first message we will send
                    if (!_FirstEventShow)
                    {
                        // check global delay requirement

                        // date now!!!!
                        et.DisplayDateTime = DateTime.Now;
                        _FirstEventShow = true;
                    }
                    else
                    {
                        // multiple events: add Minimum toaster interval delay to each event
                        et.DisplayDateTime = DateTime.Now.AddMinutes(_minimumToasterInterval);
                    }

                    if (toasterevent.Delayed == 0)
                    {
                        return et;
                    }

                    var timespan = DateTime.Now - latestevent.TimeGenerated;
                    if (timespan.TotalHours < toasterevent.Delayed)
                    {
                        var time = et.DisplayDateTime;
                        et.DisplayDateTime = time.AddHours(toasterevent.Delayed);
                    }
                    return et;
                }

            }

            // Only a disabled definition is logged; a missing log entry returns null without a
            // message.
            if (toasterevent.IsEnabled == false)
            {
                Log(CommonConstants.Event_settingfornotshow + toasterevent.EventId, Category.Info);
            }

            return null;
        }

        /// SMRT-847 Toaster Reducer - Create new method for non-standard toasters
        private EBTDisplayObject GetToasterDisplayable_ObjectInformation(long eventId)
        {
            // Same log-entry check without a definition: due immediately with OrderId 0, with no
            // interval or delay applied.
            EBTDisplayObject et = null;

            var latestevent = CommonUtilEventsHelper.GetMostRecentEventLogEntry(eventId);
            if (latestevent != null)
            {
                et = new EBTDisplayObject();
                et.EventId = eventId.ToString();
                et.OrderId = 0;
                et.DisplayDateTime = DateTime.Now;
                return et;
            }
            return et;
        }

        /// <summary>
        /// This method is called to add an EBT to display object to _toastertoDisplay list. 
        /// </summary>
        /// <param name="evt"></param>
        private void AddEventToastObjectToList(EBTDisplayObject evt)
        {
            // Deduplicates by EventId alone: a second entry for a queued event id, displayed or
            // not, is dropped even with a different display time, until ProcessNetBoosterToaster
            // empties the whole queue.
            lock (_toasterQueueThreadLock)
            {
                if (_toastertoDisplay.Where(e => e.EventId == evt.EventId).FirstOrDefault() == null)
                {
                    _toastertoDisplay.Add(evt);

                    SaveEBTList();

                }
            }
        }

        /// <summary>
        ///  Clears the toaster queue once every queued toaster has been displayed.
        /// </summary>
        private void ProcessNetBoosterToaster()
        {
            // Reads _toastertoDisplay without _toasterQueueThreadLock. An empty queue, or one with
            // any entry not displayed, is left as it is; only a queue whose entries are all
            // displayed is emptied and saved, which lets those event ids be queued again.
            if (this._toastertoDisplay.Count > 0)
            {
                int countOfNBEvents = this._toastertoDisplay.Where
                                (w => w.Displayed == false).Count();

                if (countOfNBEvents == 0)
                {
                    this._toastertoDisplay.Clear();

                    SaveEBTList();

                    Log("Processed NetBooster", Category.Info);
                }
            }
        }

        private void AddToHistoryList(EBTDisplayObject evt)
        {
            // The hint id comes from the latest log entry for event id 8000: the text before its
            // first space is parsed, so "123 shown" gives 123 and a message without a space gives
            // 0. A non-numeric prefix or EventId throws, which is logged and adds no record; no
            // entry at all returns without a record.
            var lastShownRecord = CommonUtilEventsHelper.GetMostRecentEventLogEntry(8000L);

            if (lastShownRecord == null) return;


            try
            {
                int sindex = lastShownRecord.Message.IndexOf(" ", 0);
                int hintId = 0;
                if (sindex != -1)
                {
                    hintId = int.Parse(lastShownRecord.Message.Substring(0, sindex));
                }

                EToastersHistoryRecord ht = new EToastersHistoryRecord();
                ht.Priority = evt.Priority;
                ht.LastUpdated = DateTime.Now;
                ht.Displayed = true;
                ht.EventID = int.Parse(evt.EventId);
                ht.HintID = hintId;
                //so most recent in front
                _history.Insert(0, ht);

                // Save EBT History ...

                SaveHistory();

                Log("AddToHistoryList:: Updated " + evt.EventId, Category.Info);

            }
            catch (Exception exp)
            {
                Log("Error in AddToHistoryList()" + evt.EventId + " " + exp.Message, Category.Exception);
            }
        }

        #endregion

        #region - json persistence methods -

        /// <summary>
        /// Clears only the saved queue; the in-memory _toastertoDisplay is untouched, so a later
        /// SaveEBTList writes it back.
        /// </summary>
        public void DeleteEBTList()
        {
            lock (_toasterQueueLock)
            {
                try
                {
                    AppData.EBTQueueItems = "";
                }
                catch (Exception ex)
                {
                    Log("Error thrown in GetDimissedAppDataEvent()." + ex.Message, Category.Info);
                }
            }
        }

        /// <summary>
        /// Serializes the whole queue, displayed entries included, so Displayed flags and moved
        /// display times survive a restart.
        /// </summary>
        private void SaveEBTList()
        {

            lock (_toasterQueueLock)
            {
                try
                {
                    AppData.EBTQueueItems = JsonConvert.SerializeObject(_toastertoDisplay);
                }
                catch (Exception ex)
                {
                    Log("Error thrown in SaveEBTList()." + ex.Message, Category.Info);
                }
            }
        }

        /// <summary>
        /// Returns the first displayed record for the id, which is the most recent because records
        /// are inserted at the front; null when there is none.
        /// </summary>
        public EToastersHistoryRecord GetToastersHistoryRecord(int eventId)
        {
            foreach (EToastersHistoryRecord eh in _history)
            {

                if (eh.EventID == eventId && eh.Displayed == true)
                {
                    Log("EBTHistoryRecord where eventid is " + eventId.ToString() + " exists", Category.Info);

                    return eh;
                }
            }

            return null;
        }

        /// <summary>
        /// This method stores the _history list as json in the tool data.
        /// </summary>
        public void SaveHistory()
        {
            // Called after each insert, so history is saved right away rather than in batches.
            ToolData.EBTHistory = JsonConvert.SerializeObject(_history);

            Log("EventsReport saved to json", Category.Info);

        }

        #endregion

        /// <summary>
        /// This function clears the stored toaster history, the last display time and the toaster queue.
        /// </summary>
        public void ClearToasterHistory()
        {
            // Clears the saved history, queue and display-time file but not this instance's lists;
            // _history is emptied on the next InitializeToasters, while the in-memory queue
            // survives because GetUnDismissedAppDataEvent keeps it when nothing is saved.
            Log("Inside ClearToasterHistory", Category.Warn);

            ToolData.EBTHistory = "";

            CommonUtil.DeleteToasterDisplayDateTimeFile();

            DeleteEBTList();
        }

        #region  - global debug methods for unit tests -----------------

        /// <summary>
        /// Both product helpers rerun GetInstalledProduct, which also resets _productGUID and
        /// writes a log line.
        /// </summary>
        public string TestGetInstalledProductString()
        {
            GetInstalledProduct();
            return _productInstalled.ToString();
        }

        public InstalledProduct TestGetInstalledProduct()
        {
            GetInstalledProduct();
            return _productInstalled;
        }

        /// <summary>
        ///  For unit testing only, get the list of toasters from the appdata file
        /// </summary>
        /// <returns></returns>
        public List<EBTDisplayObject> TestGetEBTList()
        {
            // Returns the live queue list, not a copy.
            GetUnDismissedAppDataEvent();

            return _toastertoDisplay;
        }

        /// <summary>
        ///  For unit testing only, get toasters history records from the tool data
        /// </summary>
        /// <returns></returns>
        public List<EToastersHistoryRecord> TestGetToasterHistoryRecords()
        {
            GetEventsHistoryFromJson();

            return _history;
        }

        /// <summary>
        ///  For testing only : return the number of queued toasters not yet displayed
        /// </summary>
        /// <returns></returns>
        public int TestGetQueuedToasterCount()
        {
            // The saved JSON only decides whether to count at all; the count itself comes from the
            // in-memory queue.
            int nCount = 0;

            List<EBTDisplayObject> eventsQueue = new List<EBTDisplayObject>();
            string savedEventsQueue = AppData.EBTQueueItems;

            if (!string.IsNullOrEmpty(savedEventsQueue))
            {
                eventsQueue = JsonConvert.DeserializeObject<List<EBTDisplayObject>>(savedEventsQueue);
            }

            if (eventsQueue != null)
            {
                if (eventsQueue.Count > 0)
                {
                    nCount = _toastertoDisplay.Where(x => x.Displayed == false).Count();
                }
            }

            return nCount;
        }

        /// <summary>
        ///  For testing only : return the toaster event definitions
        /// </summary>
        /// <returns></returns>
        public List<EToastersEvent> TestLoadEToasterEventDefinitions()
        {
            // Reads only the entitlement definitions, ignoring _eventDefinitionString, and neither
            // sorts nor changes ToasterList.
            List<EToastersEvent> toasterList = new List<EToastersEvent>();

            if (!string.IsNullOrEmpty(EntitlementController.ToasterEventDefinitions.ToString()))
            {
                toasterList = JsonConvert.DeserializeObject<List<EToastersEvent>>
                (EntitlementController.ToasterEventDefinitions.ToString());
            }

            return toasterList;
        }

        public int TestMinimumToasterInterval()
        {
            // Returns the raw entitlement value, before the fallback to 1 and the 480-minute
            // floor.
            return EntitlementController.EventsReportingMinInterval;
        }
        #endregion

    }
}
