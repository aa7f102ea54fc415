/*
 * Declares enums for states, profiles, tool ids, browsers, toaster kinds and sort order; all but
 * the tool ids use implicit numbering from 0.
 */
namespace talnenia.Common
{
    public enum SystemStates
    {
        /// <summary>
        /// Values run from 0 in declaration order, so Trial is 0 and Good is 6; inserting or
        /// reordering members changes them.
        /// </summary>
        Trial,
        Unavailable,
        Unknown,
        Critical,
        Low,
        Fair,
        Good
    }

    public enum ProfileEnum
    {
        /// <summary>
        /// As member 0, unknown is the value of any unassigned field of this type; activecare ends
        /// at 13.
        /// </summary>
        unknown,

        recommended,
        recommended_tcp,
        original_tcp,
        default_tcp,
        recommended_dns,
        premium_account,
        all_drives,
        system_drive,
        deep,
        wizard,
        datadefrag,
        diskdefrag,
        activecare,
    }

    public enum ToolEnumExtension
    {
        /// <summary>
        /// Explicit consecutive values, 541 to 543.
        /// </summary>
        AVMissingToolId = 541,
        AVDefsToolId = 542,
        AVUninstallToolId = 543
    }

    public enum WebBrowsers
    {
        /// <summary>
        /// Unknown is 0, the default; AllBrowsers is 7.
        /// </summary>
        Unknown,

        FireFox,
        Chrome,
        Safari,
        Opera,
        MicrosoftEdge,
        IExplore,
        AllBrowsers
    }

    public enum ToasterType
    {
        InProduct,
        Popup
    }

    public enum SortDirection
    {
        Ascending,
        Descending
    }

}
