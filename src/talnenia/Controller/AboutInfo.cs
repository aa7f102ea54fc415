/*
 * Holds values for an about or license display as plain settable properties, with no validation
 * and no derived values. Nothing here computes DaysRemaining or IsExpired from the dates, so
 * callers must keep these values consistent with each other.
 */
namespace talnenia.Controller
{
    public class AboutInfo
    {
        private string _serialNumber;
        private string _expiryDate;

        private string _sVersion;
        private int _daysRemaining;
        private string _timeRemaining;
        private string _serStatus;
        private bool _InstallOrRenew;
        private bool _expired;

        public AboutInfo() { }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>
        /// This property is backed by the field _sVersion and is independent of ExpiryDate; setting
        /// one does not update the other.
        /// </summary>
        public string ExpiryDateTicks
        {
            get { return _sVersion; }
            set { _sVersion = value; }
        }

        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }

        public int DaysRemaining
        {
            get { return _daysRemaining; }
            set { _daysRemaining = value; }
        }

        public string TimeRemaining
        {
            get { return _timeRemaining; }
            set { _timeRemaining = value; }
        }

        public string ServiceStatus
        {
            get { return _serStatus; }
            set { _serStatus = value; }
        }

        public bool IsOngoing
        {
            get { return _InstallOrRenew; }
            set { _InstallOrRenew = value; }
        }

        public bool IsExpired
        {
            get { return _expired; }
            set { _expired = value; }
        }

    }


}
