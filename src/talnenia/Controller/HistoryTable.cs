/*
 * Wraps an array of HistoryColumns rows as one settable Data property, which is null until
 * assigned.
 */
namespace talnenia.Controller
{
    public class HistoryTable
    {
        public HistoryTable()
        {
        }

        public HistoryColumns[] Data
        {
            // Returns the stored array itself, so callers who change its elements change this
            // table.
            get { return this.mstrHistoryTable; }
            set { this.mstrHistoryTable = value; }
        }

        private HistoryColumns[] mstrHistoryTable;
    }
}
