namespace talnenia.Common
{
    /// <summary>
    /// The one AppData, UserData and ToolData of the process, each created on first use.
    /// </summary>
    public static class Settings
    {
        private static AppData appData;
        private static UserData userData;
        private static ToolData toolData;
        private static readonly object settingsLock = new object();

        public static AppData AppData
        {
            get { lock (settingsLock) { return appData ?? (appData = new AppData()); } }
        }

        public static UserData UserData
        {
            get { lock (settingsLock) { return userData ?? (userData = new UserData()); } }
        }

        public static ToolData ToolData
        {
            get { lock (settingsLock) { return toolData ?? (toolData = new ToolData()); } }
        }
    }
}
