/*
 * Carries license details as a mutable data holder: an activation key, a user email, two integer
 * codes for license model and state, an installation ID and a product code. Each property only
 * reads or writes its own backing field with no checks, so the strings start null and both
 * integers start at zero until assigned.
 */
namespace talnenia.Controller
{
    /// <summary>
    /// Licnese Information
    /// </summary>
    public class ProductInfo
    {
        private string _ActivationKey;

        /// <summary>
        /// Activation Key
        /// </summary>
        public string ActivationKey
        {
            get { return _ActivationKey; }
            set { _ActivationKey = value; }
        }

        private string _UserEmail;

        /// <summary>
        /// User Email
        /// </summary>
        public string UserEmail
        {
            get { return _UserEmail; }
            set { _UserEmail = value; }
        }

        /// <summary>
        /// Plain int with no range check; an unassigned instance reads zero, the same as an
        /// explicit zero.
        /// </summary>
        private int _LicenseModel;

        /// <summary>
        /// License Model
        /// </summary>
        public int LicenseModel
        {
            get { return _LicenseModel; }
            set { _LicenseModel = value; }
        }

        private int _LicenseState;

        /// <summary>
        /// License State
        /// </summary>
        public int LicenseState
        {
            get { return _LicenseState; }
            set { _LicenseState = value; }
        }



        private string _InstallationID;
        public string InstallationID
        {
            get { return _InstallationID; }
            set { _InstallationID = value; }
        }

        private string _ProductCode;
        /// <summary>
        /// Product Code
        /// </summary>
        public string ProductCode
        {
            get { return _ProductCode; }
            set { _ProductCode = value; }
        }
    }
}
