namespace talnenia.Common
{
    /// <summary>
    /// Process exit codes; callers compare against these numbers, so the values must not be
    /// renumbered.
    /// </summary>
    public static class ExitCode
    {
        public static int Normal = 0;

        public static int Error = 1; // unknown errors
        public static int LicenseFailure = 2; // License Validation Failed.
        public static int ServiceExpired = 3; // Service Expired
        public static int OfflineTrialExpired = 4; // Offline Trial Expired
        public static int RestartRequired = 5; // System shutdown/restart is going to occur
    }
}
