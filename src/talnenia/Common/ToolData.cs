/*
 * Exposes typed properties over the BaseSettings store named by
 * ControllerConstants.ToolDataFileName, holding mostly string values grouped by tool region.
 * Getters give GetProperty a default for absent values, and setters pass values to SetProperty.
 * Most string properties are write-only, so this class records them but does not read them back.
 */
using talnenia.Controller;

namespace talnenia.Common
{
    public class ToolData : BaseSettings
    {
        #region Construhtor
        /// <summary>
        /// Passes the tool-data file constant to BaseSettings, so every ToolData instance is built
        /// over the same named store.
        /// </summary>
        public ToolData() : base(ControllerConstants.ToolDataFileName)
        {
        }

        #endregion

        #region SystemOptimization

        public string SOSnapshot
        {
            set
            {
                // Write-only, like most strings in this class; only ProcessedEvents can be read
                // back.
                this.SetProperty(value);
            }
        }

        #endregion

        #region AntiSpywareShield

        public string EBTHistory
        {
            set
            {
                this.SetProperty(value);
            }
        }

        public string ProcessedEvents
        {
            get
            {
                // ProcessedEvents is the only string property here with a getter, and it defaults
                // to an empty string when nothing is stored.
                return this.GetProperty(string.Empty);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        public string MKLastScan
        {
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion

        #region PrivacyShield

        public long PGPrivacyItemCount
        {
            get
            {
                // 0L keeps the default typed as long to match the property; a plain 0 would hand
                // GetProperty an int.
                return this.GetProperty(0L);
            }
            set
            {
                this.SetProperty(value);
            }
        }
        public int PGSecurityLevel
        {
            get
            {
                // Zero when no level is stored; nothing here limits the range of the int a caller
                // sets.
                return this.GetProperty(0);
            }
            set
            {
                this.SetProperty(value);
            }
        }
        public string PGPrivacyItems
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public string PGBrowserAttributes
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public string PGBrowserDetails
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public string PGWhitelist
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public string EBProfile
        {
            set
            {
                this.SetProperty(value);
            }
        }
        #endregion

        #region First Run

        public string EBDisabledServices
        {
            set
            {
                // Write-only: this class offers no getter for any of the four service and process
                // lists in this region.
                this.SetProperty(value);
            }
        }

        public string EBExcludedServices
        {
            set
            {
                this.SetProperty(value);
            }
        }

        public string EBDisabledProcesses
        {
            set
            {
                this.SetProperty(value);
            }
        }

        public string EBIncludedProcesses
        {
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion
        #region IdentityShield

        public int PrivacyShieldStatus
        {
            get
            {
                // PrivacyShieldStatus defaults to 0 and PrivacyShieldCustomLevel to false when
                // nothing is stored.
                return this.GetProperty(0);
            }
            set
            {
                this.SetProperty(value);
            }
        }
        public string PrivacyShieldSettings
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public bool PrivacyShieldCustomLevel
        {
            get
            {
                return this.GetProperty(false);
            }
            set
            {
                this.SetProperty(value);
            }
        }
        #endregion IdentityShield
        public string SMLiteToolStates
        {
            set
            {
                // Write-only, set through the same SetProperty path as the other tool values.
                this.SetProperty(value);
            }
        }
    }
}
