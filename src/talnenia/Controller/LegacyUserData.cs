/*
 * Groups four separate tables of NameValueColumns entries into one object, each exposed as a
 * settable array property. The getters return the stored array reference and not a copy, so a
 * change to an element through any caller is seen by all holders. Each table stays null until
 * assigned, so readers must handle null.
 */
using Newtonsoft.Json;

namespace talnenia.Controller
{
    public class LegacyUserData
    {
        public LegacyUserData()
        {
        }

        public NameValueColumns[] StartupOptimizerKeepOnTable
        {
            get { return mStartupOptimizerKeepOn; }
            set { mStartupOptimizerKeepOn = value; }
        }

        public NameValueColumns[] UserSettingsTable
        {
            get { return mUserSettings; }
            set { mUserSettings = value; }
        }

        public NameValueColumns[] ActiveCareInternetTools
        {
            get { return mActiveCareInternetTools; }
            set { mActiveCareInternetTools = value; }
        }

        public NameValueColumns[] ActiveCareWindowsTools
        {
            get { return mActiveCareWindowsTools; }
            set { mActiveCareWindowsTools = value; }
        }

        /// <summary>
        /// Each field backs exactly one property of the same name without the leading m.
        /// </summary>
        private NameValueColumns[] mStartupOptimizerKeepOn;
        private NameValueColumns[] mUserSettings;
        private NameValueColumns[] mActiveCareInternetTools;
        private NameValueColumns[] mActiveCareWindowsTools;
    }
}
