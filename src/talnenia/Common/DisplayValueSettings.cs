/*
 * Holds the display-off timeouts for AC and DC power, both starting at the same default, plus an
 * error message slot.
 */
namespace talnenia.Common
{
    public class DisplayValueSettings
    {
        private string _errorMessage;
        private string _turnOffDiplayAfterXMinutesACSetting;
        private string _turnOffDiplayAfterXMinutesDCSetting;


        public DisplayValueSettings()
        {
            TurnOffDisplayAfterXMinutesAC = CommonConstants.TurnOffDiplayAfterXMinutesDefaultValue;
            TurnOffDisplayAfterXMinutesDC = CommonConstants.TurnOffDiplayAfterXMinutesDefaultValue;
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Timeouts are kept as text; nothing here parses or range-checks them, so any string,
        /// including null, is stored as given.
        /// </summary>
        public string TurnOffDisplayAfterXMinutesAC
        {
            get { return _turnOffDiplayAfterXMinutesACSetting; }
            set { _turnOffDiplayAfterXMinutesACSetting = value; }
        }

        public string TurnOffDisplayAfterXMinutesDC
        {
            get { return _turnOffDiplayAfterXMinutesDCSetting; }
            set { _turnOffDiplayAfterXMinutesDCSetting = value; }
        }
    }
}
