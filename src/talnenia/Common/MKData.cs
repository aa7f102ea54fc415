/*
 * Settings store bound to the MK data file, exposing write-only string properties.
 */
using talnenia.Controller;

namespace talnenia.Common
{
    public class MKData : BaseSettings
    {
        public MKData()
            : base(ControllerConstants.MKDataFileName)
        {
        }

        // Properties
        public string QuarantinedFiles { set { SetProperty(value); } }
        /// <summary>
        /// Each setter saves under its own property name through CallerMemberName.
        /// </summary>
        public string ExcludedFiles { set { SetProperty(value); } }
        public string History { set { SetProperty(value); } }
    }
}
