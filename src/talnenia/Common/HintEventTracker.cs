/*
 * Records which hint was shown for which event and when the toaster displayed it, as a
 * serializable record of three fields behind pass-through properties.
 */
using System;

namespace talnenia.Common
{
    [Serializable]
    public class HintEventTracker
    {
        #region Variables
        private string _HintId = string.Empty;
        private string _EventId = string.Empty;
        /// <summary>
        /// DateTime.MinValue marks a tracker whose display time was never set; the two id strings
        /// likewise start empty, not null.
        /// </summary>
        private DateTime _ToasterDisplayDate = DateTime.MinValue;
        #endregion


        #region Constructor
        public HintEventTracker()
        {
        }
        #endregion


        #region Variables
        /// <summary>
        /// Hint configuration Id
        /// </summary>
        public string HintId
        {
            get { return _HintId; }
            set { _HintId = value; }
        }

        /// <summary>
        /// EBT Threat Id
        /// </summary>
        public string EventId
        {
            get { return _EventId; }
            set { _EventId = value; }
        }

        /// <summary>
        /// Date and Time when Toaster is opened
        /// </summary>
        public DateTime ToasterDisplayDate
        {
            get { return _ToasterDisplayDate; }
            set { _ToasterDisplayDate = value; }
        }
        #endregion
    }
}
