namespace talnenia.Resources
{
    public static class ResourceUtil
    {
        /// <summary>
        /// Unit names, index for index with Utils.byteUnits (PB down to a single byte).
        /// </summary>
        public static readonly string[] ByteStringFormats = { "PB", "TB", "GB", "MB", "KB", "bytes", "byte" };
    }
}

namespace talnenia.Resources.Resources
{
    public static class Resources
    {
        public static string Manual => "Manual";
        public static string DontShowToolAgain => "DontShowAgain";
    }

    public static class Constant
    {
        public static string InvalidHistoryFile => "Invalid history file. ";
    }
}
