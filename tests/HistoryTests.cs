/*
 * Checks the history table behind the shared UserDBController instance. The first test inserts a
 * tool run after another writer has rewritten the history file, then expects the run to be stored
 * as Manual, the other writer's row to survive, and the clear to remove the run. The second test
 * checks that inserts past HistoryLimit trim the table.
 */
using System.IO;
using talnenia.Controller;
using talnenia.Controller.SQLite;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class HistoryTests
    {
        [Fact]
        public void ToolRunIsRecordedFoundAndCleared()
        {
            var db = UserDBController.Instance;
            // Clearing T1 first keeps rows left from an earlier run from satisfying the existence
            // checks below.
            db.ClearToolDataInHistory("T1");
            // The other app records a run after this one loaded the table.
            Utils.SaveJSONToFile(Path.Combine(TalneniaFolderPaths.AppDataProductFolder, ControllerConstants.HistoryFileName),
                new HistoryTable { Data = new[] { new HistoryColumns { ToolID = "T2", Type = "Auto" } } });

            // The type argument is empty here, and the assert on Type expects it to be stored as
            // Manual.
            db.InsertHistory("T1", "Test tool", "3", "", "20260101", "ran");

            // PrepareHistory reloads the table, so the asserts see the merged file contents and
            // not a cached copy.
            db.PrepareHistory();
            Assert.True(db.ToolIdExistsInHistory("T1"));
            Assert.Contains(db.HistoryTable.Data, h => h.ToolID == "T1" && h.Type == "Manual");
            // The T2 row is still present, so the insert merged with the file on disk instead of
            // overwriting it.
            Assert.True(db.ToolIdExistsInHistory("T2"));
            db.ClearToolDataInHistory("T1");
            Assert.False(db.ToolIdExistsInHistory("T1"));
        }

        [Fact]
        public void HistoryIsTrimmedInBlocksOfTenAtTheLimit()
        {
            var db = UserDBController.Instance;
            int limit = ControllerConstants.HistoryLimit;
            try
            {
                // HistoryLimit is static, so the finally block restores it and other tests keep
                // the usual limit.
                ControllerConstants.HistoryLimit = 20;
                for (int i = 0; i < 21; i++)
                    db.InsertHistory("Trim" + i, "Trim", "0", "Auto", "0", "");

                db.PrepareHistory();
                // Ten rows at a time go, oldest first, until the count is within the limit.
                Assert.InRange(db.HistoryTable.Data.Length, 11, 20);
                Assert.Equal("Trim20", db.HistoryTable.Data[db.HistoryTable.Data.Length - 1].ToolID);
            }
            finally
            {
                ControllerConstants.HistoryLimit = limit;
            }
        }
    }
}
