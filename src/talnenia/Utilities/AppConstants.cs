namespace talnenia.Utilities
{
    public static class AppConstants
    {
        /// <summary>
        /// The legacy setting that holds the last analysis date; it is not migrated as ticks.
        /// </summary>
        public const string sLastAnalyzedDateTime = "LastAnalyzeRunTime";
    }
}
