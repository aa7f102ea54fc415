/*
 * Holds one history entry as plain strings, with one derived, read-only date-and-time property.
 * Every settable property stores its value unchanged, with no checks, so each value is null until
 * it is set.
 */
using System;

namespace talnenia.Controller
{
    public class HistoryColumns
    {
        public HistoryColumns()
        {
        }

        public string ToolID
        {
            get { return mstrToolID; }
            set { mstrToolID = value; }
        }

        public string ToolName
        {
            get { return mstrToolName; }
            set { mstrToolName = value; }
        }

        /// <summary>
        /// ItemsCount reads and writes the field mstrActionMessage, and no other property uses that
        /// field.
        /// </summary>
        public string ItemsCount
        {
            get { return mstrActionMessage; }
            set { mstrActionMessage = value; }
        }

        public string Type
        {
            get { return mstrType; }
            set { mstrType = value; }
        }

        public string TimeStamp
        {
            get { return mstrTimeStamp; }
            set { mstrTimeStamp = value; }
        }

        public string ActionDescr
        {
            get { return mstrActionDescr; }
            set { mstrActionDescr = value; }
        }

        /// <summary>
        /// There is no setter. Each read passes the current TimeStamp to
        /// Utils.GetDateAndTimeString, so a later change to TimeStamp shows up here on the next
        /// read.
        /// </summary>
        public string DateTime
        {
            get { return Utils.GetDateAndTimeString(this.TimeStamp); }
        }

        private string mstrToolID;
        private string mstrToolName;
        private string mstrActionMessage;
        private string mstrType;
        private string mstrTimeStamp;
        private string mstrActionDescr;
    }

}
