/*
 * Holds the computer sleep timeouts for AC and DC power, each starting at a shared default,
 * together with an error message slot.
 */
namespace talnenia.Common
{
    public class SleepValueSettings
    {
        private string _errorMessage;
        private string _turnOffCompAfterXMinutesACSetting;
        private string _turnOffCompAfterXMinutesDCSetting;


        public SleepValueSettings()
        {
            TurnOffCompAfterXMinutesAC = CommonConstants.TurnOffCompAfterXMinuteDefaultValue;
            TurnOffCompAfterXMinutesDC = CommonConstants.TurnOffCompAfterXMinuteDefaultValue;
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Kept as plain strings with no parsing or range check, so any text, null included, is
        /// accepted and returned unchanged.
        /// </summary>
        public string TurnOffCompAfterXMinutesAC
        {
            get { return _turnOffCompAfterXMinutesACSetting; }
            set { _turnOffCompAfterXMinutesACSetting = value; }
        }

        public string TurnOffCompAfterXMinutesDC
        {
            get { return _turnOffCompAfterXMinutesDCSetting; }
            set { _turnOffCompAfterXMinutesDCSetting = value; }
        }
    }
}
