namespace talnenia.Common
{
    /// <summary>
    /// Names, titles and defaults shared by the suite's programs.
    /// </summary>
    public static class CommonConstants
    {
        public static string ApplicationName = @"SystemMechanic";
        public static string ApplicationExeName = @"SystemMechanic.exe";
        public static string SystemMechanicTitle = @"System Mechanic";
        public static string SystemMechanicObject = @"SOFTWARE\" + TalneniaFolderPaths.CompanyNameFolder + @"\SystemMechanic";

        // Pipes of MessagingServer (the main program) and of the tray program.
        public static string MessagingNamedPipe = @"talneniaMessagingPipe";
        public static string TrayMessageNamedPipe = @"talneniaTrayMessagePipe";

        public static string GLOBAL_ActiveBridgeLicensingEvent = @"Global\talneniaActiveBridgeLicensingEvent";

        /// <summary>
        /// Registry value whose presence turns toast events on.
        /// </summary>
        public static string ToastEvents = @"ToastEvents";

        public static string Override24HourRule = @"Override24HourRule";

        // Power defaults, in minutes.
        public static string TurnOffDiplayAfterXMinutesDefaultValue = "10";
        public static string TurnOffCompAfterXMinuteDefaultValue = "30";
    }

    public static class Constants
    {
        /// <summary>
        /// The separator BitConverter.ToString puts between bytes.
        /// </summary>
        public static string hypen = "-";
    }

    public static class BackendConstants
    {
        public static string BugReport_URL = System.Environment.GetEnvironmentVariable("TALNENIA_BUGREPORT_URL") ?? "https://www.vendor.example/bugreport/api/report";
    }
}
