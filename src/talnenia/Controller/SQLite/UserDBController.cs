using talnenia.Common;
using talnenia.Resources.Resources;
using Microsoft.Practices.Prism.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace talnenia.Controller.SQLite
{
    public class UserDBController
    {
        #region Singleton

        private static readonly Lazy<UserDBController> _instance = new Lazy<UserDBController>(PrepareInstance);

        private static object trdLock = new object();

        public HistoryTable HistoryTable = new HistoryTable();

        public static UserDBController Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Fetch UserDBController singleton instance.
        /// </summary>
        /// <returns>UserDBController singleton instance.</returns>
        private static UserDBController PrepareInstance()
        {
            // use mutex for syncing updates within the main and lite apps to the history json file
            if (!Mutex.TryOpenExisting(ControllerConstants.HistoryFileName, out HistoryFileMutex))
            {
                HistoryFileMutex = new Mutex(false, ControllerConstants.HistoryFileName);
            }

            var instance = new UserDBController();
            // The folder must exist before PrepareHistory may call SaveHistory to write a fresh
            // file.
            Directory.CreateDirectory(TalneniaFolderPaths.AppDataProductFolder);

            instance.PrepareHistory();
            return instance;
        }

        #endregion Singleton

        private static Mutex HistoryFileMutex;

        public void SaveHistory()
        {
            try
            {
                // Blocks until the other app releases the mutex. An AbandonedMutexException still
                // grants ownership, so it is logged and the write goes on.
                try
                {
                    HistoryFileMutex.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    Logging.Log($"Abandoned Mutex", e);
                }
                Utils.SaveJSONToFile(Path.Combine(TalneniaFolderPaths.AppDataProductFolder, ControllerConstants.HistoryFileName), this.HistoryTable);
            }
            catch (Exception e)
            {
                Logging.Log($"Exception in UserDBController' ::    SaveHistory()" + e.Message, e);
            }
            finally
            {
                // Runs after every WaitOne path. If WaitOne threw anything other than
                // AbandonedMutexException, this thread does not own the mutex and ReleaseMutex
                // throws from finally.
                HistoryFileMutex.ReleaseMutex();
            }
        } //end of  SaveHistory()

        public void PrepareHistory()
        {

            // Starts empty so a missing, unreadable or unparseable file leaves a usable table
            // instead of stale data.
            HistoryTable = new HistoryTable();

            var fileName = Path.Combine(TalneniaFolderPaths.AppDataProductFolder, ControllerConstants.HistoryFileName);

            try
            {
                if (File.Exists(fileName))
                {
                    var contentStr = Utils.ReadJSONFromFile(fileName);

                    if (contentStr != null)
                    {
                        HistoryTable = JsonConvert.DeserializeObject<HistoryTable>(contentStr);
                    }
                }
                else
                {
                    Logging.Log("History json file does not exist, cannot take history data from " + fileName, Category.Info, Priority.Medium);
                }
            }
            catch (Exception ex)
            {
                Logging.Log(Constant.InvalidHistoryFile, ex);
            }

            try
            {
                // Deserialization can return null or a table with null Data. Both are replaced by
                // an empty table and written back, so later readers can use Data without a null
                // check.
                if (HistoryTable == null || HistoryTable.Data == null)
                {
                    //System time has changed and can not parse into historytable format well
                    // must create a new one
                    HistoryTable = new HistoryTable();
                    HistoryTable.Data = new System.Collections.Generic.List<HistoryColumns>().ToArray();
                    //save history json file
                    SaveHistory();
                }
            }
            catch (Exception ex)
            {
                Logging.Log(Constant.InvalidHistoryFile, ex);
            }

        } //end of  PrepareHistory()

        //Check the toolId in HistoryTable existing or not
        public bool ToolIdExistsInHistory(string toolId)
        {
            // An empty table triggers a reload from disk in case the other app has written entries
            // since this one loaded.
            if (HistoryTable == null || HistoryTable.Data == null || HistoryTable.Data.Length == 0)
            {
                PrepareHistory();
            }
            // Compares ToolID with ordinal string equality, so case must match.
            return new List<HistoryColumns>(HistoryTable.Data).Where(x => x.ToolID == toolId).FirstOrDefault() != null;
        }

        public void ClearToolDataInHistory(string toolId)
        {
            // Reloads from disk first so entries written by the other app survive the removal and
            // save; trdLock keeps an insert from running in between.
            lock (trdLock)
            {
                PrepareHistory();
                var list = new List<HistoryColumns>(HistoryTable.Data);
                var count = list.RemoveAll(x => x.ToolID == toolId);
                HistoryTable.Data = list.ToArray();
                SaveHistory();
            }
        } //end of  ClearToolDataInHistory()

        private void LoadLegacySettings()
        {
            var legacySettingsFile = TalneniaFolderPaths.LegacySettingsFile;
            try
            {
                //transfer legacy settings file to appdata product folder
                if (File.Exists(legacySettingsFile))
                {
                    var contentString = File.ReadAllText(legacySettingsFile);
                    // Each cast throws if its field is missing or has the wrong type. The catch
                    // then swallows it, leaves earlier fields copied, and keeps the legacy file
                    // for another attempt.
                    dynamic legacySettings = JsonConvert.DeserializeObject<dynamic>(contentString);
                    // transfer items in legacy settings and append to new UserSettings object
                    Settings.UserData.TimeFrameFrequencyIndex = (int)legacySettings.TimeFrameFrequencyIndex;
                    Settings.UserData.DontRunStartIdx = (int)legacySettings.DontRunStartIdx;
                    Settings.UserData.DontRunEndIdx = (int)legacySettings.DontRunEndIdx;
                    Settings.UserData.ShowProgressACRepairs = (bool)legacySettings.ShowProgressACRepairs;
                    Settings.UserData.IsOptimizeSystemDrive = (bool)legacySettings.IsOptimizeSystemDrive;
                    Settings.UserData.IsPCCleanupRegistry = (bool)legacySettings.IsPCCleanupRegistry;
                    Settings.UserData.IsOptimizeStartup = (bool)legacySettings.IsOptimizeStartup;
                    Settings.UserData.IsPCCleanupInternet = (bool)legacySettings.IsPCCleanupInternet;
                    Settings.UserData.IsPCCleanupWindows = (bool)legacySettings.IsPCCleanupWindows;
                    Settings.UserData.ACLastTimeRunTicks = (long)legacySettings.ACLastTimeRunTicks;
                    Settings.UserData.DontRunBetweenCheckbox = (bool)legacySettings.DontRunBetweenCheckbox;
                    Settings.UserData.ShowProgressACAnalysis = (bool)legacySettings.ShowProgressACAnalysis;
                    // Deleted only after every field has transferred, so a failed read keeps the
                    // legacy file for the next try.
                    CommonUtil.DeleteFile(legacySettingsFile); // removing settings as settings file exist
                }
            }
            catch { }
        } //end of  LoadLegacySettings()

        public void SaveTable(string tableName, List<NameValueColumns> tableList)
        {
            //select table name in Table_List
            try
            {
                // Only the history table name is acted on, and tableList is ignored; the in-memory
                // HistoryTable is what gets saved.
                if (tableName.Equals(ControllerTables.HistoryTable))
                {
                    SaveHistory();
                }
            }
            catch { }
        } //end of  SaveTable()


        public bool InsertHistory(string toolId, string toolName, string itemsCount, string type, string timeStamp, string actionDescr)
        {
            try
            {
                // trdLock serializes inserts within this process; the named mutex in SaveHistory
                // only guards the file write between the main and lite apps.
                lock (trdLock)
                {

                    /*
                     * If the user has run too many talnenia Tools, the number of rows but be limited adding more recent talnenia Tools.
                     * The recommended solution is to allow some number of rows (e.g., 500) before running the deletion code to remove 10 or 20 rows. This would prevent constantly removing rows every time run the Tool out of the number of maximum allowed rows. In addition this removal of a block of rows whenever a Tool is run over a certain number of times (or maybe this number changes over time) should result in a very minor performance hit.
                     */
                    if (String.IsNullOrEmpty(type))
                    {
                        // Entries without a type are recorded as manual runs.
                        type = talnenia.Resources.Resources.Resources.Manual;
                    }
                    // Reloads from disk first so entries written by the other app survive the
                    // save. Copies the array so the append and trim happen on a list, and Data is
                    // swapped in whole only after trimming finishes.
                    PrepareHistory();
                    var list = new List<HistoryColumns>(HistoryTable.Data);
                    HistoryColumns historyColumns =
                        new HistoryColumns { ToolID = toolId, ToolName = toolName, ActionDescr = actionDescr, ItemsCount = itemsCount, Type = type, TimeStamp = timeStamp };
                    list.Add(historyColumns);

                    // Drops the ten oldest entries per pass until the count is within
                    // HistoryLimit, so one run over the limit trims a block rather than one row
                    // per insert. RemoveRange(0, 10) needs at least ten entries, so HistoryLimit
                    // must be at least ten or this throws and the insert is lost.
                    while (list.Count > ControllerConstants.HistoryLimit)
                    {
                        list.RemoveRange(0, 10);
                        Logging.Log(string.Format("History record number exceeds the limitation {0}, removes the top 10 records, current record number {1}", ControllerConstants.HistoryLimit, list.Count), Category.Info, Priority.Medium);
                    }

                    HistoryTable.Data = list.ToArray();
                    SaveHistory();
                }

            }
            catch (Exception e)
            {
                Logging.Log(Constant.InvalidHistoryFile + e.Message, e);
            }
            // Returns true even when the insert or save failed; failures only reach the log.
            return true;
        }
        //end of   Insert( )

    }  //end of  class UserDBController
} //end of namespace
