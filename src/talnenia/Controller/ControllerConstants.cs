/*
 * Gathers controller-wide names and numbers. Six integer tool IDs are compile-time constants,
 * while the remaining values are static fields, most of them read from the SMCommon resources when
 * the class is first used. ControllerTables does the same for table names.
 */
namespace talnenia.Controller
{
    /// <summary>
    ///ControllerConstants class contains constants used by the controller
    /// </summary>
    public static class ControllerConstants
    {
        #region Variables

        /// <summary>
        /// These are const, so their values are copied into every assembly that uses them, and
        /// changing one requires rebuilding those callers.
        /// </summary>
        public const int SystemShieldToolId = 100005;
        public const int PortsAnalyzerToolId = 100008;
        public const int BluetoothAnalyzerToolId = 100009;
        public const int ByePassToolId = 100010;
        public const int FingerprintsToolId = 100011;
        public const int AppPrioritizerToolId = 100012;

        /// <summary>
        /// These are static fields, neither const nor readonly. Each takes its resource value at
        /// type initialization, and any code can reassign it for the whole process at runtime.
        /// </summary>
        public static string SettingsDatabaseName = SMCommon.Properties.Annotations.SettingsDatabaseName;
        public static string ToolDataFileName = SMCommon.Properties.Annotations.ToolDataFileName;
        public static string MKDataFileName = SMCommon.Properties.Annotations.MKDataFileName;
        public static string AppDataFileName = SMCommon.Properties.Annotations.AppDataFileName;

        public static string UndoFileName = SMCommon.Properties.Annotations.UndoFileName;
        public static string AppDatabaseName = SMCommon.Properties.Annotations.AppDatabaseName;
        public static string UserDatabaseName = SMCommon.Properties.Annotations.UserDatabaseName;
        public static string HistoryFileName = SMCommon.Properties.Annotations.HistoryFileName;
        public static string NetshExe = SMCommon.Properties.Annotations.NetshExe;
        public static string Socket_Reset = SMCommon.Properties.Annotations.Socket_Reset;
        public static string Socket_IPReset = SMCommon.Properties.Annotations.Socket_IPReset;
        public static string Background = SMCommon.Properties.Annotations.Background;
        public static string BackgroundColor = SMCommon.Properties.Annotations.BackgroundColor;
        public static string TUDsUploadDate = SMCommon.Properties.Annotations.TUDsUploadDate;
        /// <summary>
        /// This is mutable like the fields above, so callers read its current value rather than a
        /// compiled-in copy.
        /// </summary>
        public static int TudsDefaultFrequency = 7;
        public static string HostUrl = SMCommon.Properties.Annotations.HostUrl;
        public static string AppSize = SMCommon.Properties.Annotations.AppSize;
        public static string AppSize_Classic = SMCommon.Properties.Annotations.AppSizeClassicValue;
        public static string AppSize_Modern = SMCommon.Properties.Annotations.AppSizeModernValue;
        public static string Name_Column = SMCommon.Properties.Annotations.Name_Column;
        public static string Value_Column = SMCommon.Properties.Annotations.Value_Column;
        public static string Data_Column = SMCommon.Properties.Annotations.Data_Column;
        public static string SafetyNetPrefix = SMCommon.Properties.Annotations.SafetyNetPrefix;
        public static int HistoryLimit = 200;
        public static string PostUrlRequest = SMCommon.Properties.Annotations.PostUrlRequest;
        public static string CrossProcessEventName = SMCommon.Properties.Annotations.CrossProcessEventName;
        public static string SSTrayRTPEvent = SMCommon.Properties.Annotations.SSTrayRTPEvent;

        /// <summary>
        /// These tool IDs are strings, unlike the int constants above, so they cannot be compared
        /// directly with SystemShieldToolId and its neighbours.
        /// </summary>
        public static string SystemMechanicToolId = SMCommon.Properties.Annotations.SystemMechanicToolId;
        public static string AppUpdateToolId = SMCommon.Properties.Annotations.AppUpdateToolId;
        public static string EntitlementToolId = SMCommon.Properties.Annotations.EntitlementToolId;
        public static string AVDefsToolId = SMCommon.Properties.Annotations.AVDefsToolId;
        public static string TUDsDefsToolId = SMCommon.Properties.Annotations.TUDsDefsToolId;
        public static string PrivacyGuardianToolId = SMCommon.Properties.Annotations.PrivacyGuardianToolId;
        /// <summary>
        /// MalwareKillerToolId here and MalwareKillerToolID below differ only in case and read two
        /// separate resource entries, so use the one the consuming code expects.
        /// </summary>
        public static string MalwareKillerToolId = SMCommon.Properties.Annotations.MalwareKillerToolId;

        /// <summary>
        /// These are two separate mutable values, and nothing here enforces any relation between
        /// them.
        /// </summary>
        public static int TrialPeriodOrangeDays = 30;
        public static int TrialPeriodRedDays = 7;

        /// <summary>
        /// These IDs are spelled with a capital D, and each one is loaded from its own resource
        /// entry.
        /// </summary>
        public static string InternetCleanerToolID = SMCommon.Properties.Annotations.InternetCleanerToolID;
        public static string WindowsCleanerToolID = SMCommon.Properties.Annotations.WindowsCleanerToolID;
        public static string RegCleanerToolID = SMCommon.Properties.Annotations.RegCleanerToolID;
        public static string MemoryMechanicToolID = SMCommon.Properties.Annotations.MemoryMechanicToolID;
        public static string DiskDefragToolID = SMCommon.Properties.Annotations.DiskDefragToolID;
        public static string SecurityOptimizerToolID = SMCommon.Properties.Annotations.SecurityOptimizerToolID;
        public static string RepairConnectionToolID = SMCommon.Properties.Annotations.RepairConnectionToolID;
        public static string NetBoosterToolID = SMCommon.Properties.Annotations.NetBoosterToolID;
        public static string StartupOptimizerToolID = SMCommon.Properties.Annotations.StartupOptimizerToolID;
        public static string MalwareKillerToolID = SMCommon.Properties.Annotations.MalwareKillerToolID;

        #endregion Variables
    }

    /// <summary>
    /// Table and key names are loaded from resources on first use and, like the constants above,
    /// can be reassigned.
    /// </summary>
    public static class ControllerTables
    {
        public static string TableId = SMCommon.Properties.Annotations.TableId;
        public static string HomePageTable = SMCommon.Properties.Annotations.HomePageTable;
        public static string UserDataTable = SMCommon.Properties.Annotations.UserDataTable;
        public static string HistoryTable = SMCommon.Properties.Annotations.HistoryTable;
    }
}
