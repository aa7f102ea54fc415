/*
 * A lazily created shared instance reads and deletes the app's JSON data file in the app-data
 * folder. Reading returns the parsed contents as an untyped object, or null when the text is empty
 * or cannot be parsed. Deleting ignores any exception.
 */
using talnenia.Common;
using Newtonsoft.Json;
using System.IO;
using System;

namespace talnenia.Controller.SQLite
{
    public class AppDBController
    {
        /// <summary>
        /// Lazy&lt;T&gt; is thread-safe by default, so the first access to Instance builds one
        /// shared controller.
        /// </summary>
        private static readonly Lazy<AppDBController> lazy = new Lazy<AppDBController>(() => new AppDBController());

        public AppDBController()
        {
        }

        public static AppDBController Instance
        {
            get { return lazy.Value; }
        }
        
        #region entitlement

        public object GetEntitlementData()
        {
            var jsonString = Utils.ReadJSONFromFile(Path.Combine(TalneniaFolderPaths.AppDataFolder, ControllerConstants.AppDatabaseName));
            if (!string.IsNullOrEmpty(jsonString))
            {
                try
                {
                    // Deserializing to object makes Json.NET return a token tree for JSON objects
                    // and arrays, so callers must inspect the result dynamically.
                    var entitlementData = JsonConvert.DeserializeObject<object>(jsonString);
                    return entitlementData;
                }
                catch { }
            }
            return null;
        }
        public void DeleteDBFile()
        {
            string filePath = System.IO.Path.Combine(TalneniaFolderPaths.AppDataFolder, ControllerConstants.AppDatabaseName);
            try
            {
                // File.Delete does not throw for a missing file, so the catch covers cases such as
                // a locked file or denied access.
                File.Delete(filePath);
            }
            catch { }

        }
        #endregion
    }
}
