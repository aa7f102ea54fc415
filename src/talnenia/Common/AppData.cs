/*
 * Exposes application state kept in the store named by ControllerConstants.AppDataFileName as
 * typed properties over the GetProperty and SetProperty members inherited from BaseSettings. Each
 * getter passes GetProperty a default value of the property's type for when nothing is stored.
 * Each setter hands the new value to SetProperty. Several properties, such as EBTQueueItems,
 * PowerSense, BreachKey and InitialPowerPlan, have only a setter, so this class can write them but
 * offers no way to read them back.
 */
using System;
using talnenia.Controller;
using System.Collections.Concurrent;
using System.ServiceProcess;

namespace talnenia.Common
{
    public class AppData : BaseSettings
    {
        /// <summary>
        /// Every instance passes the same file name constant to BaseSettings, so all AppData
        /// objects are built over one named store.
        /// </summary>
        public AppData() : base(ControllerConstants.AppDataFileName)
        {
        }

        #region Valiables

        static object LockObj = new object();

        #endregion

        #region First Time User

        /// <summary>
        /// A user parameter used to determine whether the user is a first time user or not
        /// </summary>
        public bool FirstTimeUse
        {
            get
            {
                // Defaults to true, so a store with no value treats the user as first-time until a
                // caller sets false.
                return this.GetProperty(true);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        public bool FirstRun
        {
            get
            {
                // Kept apart from FirstTimeUse with the same true default, and the two flags are
                // set independently; setting one does not change the other.
                return this.GetProperty(true);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        #region EntitlementData

        public DateTime EntitlementUpdateTime
        {
            get
            {
                // DateTime.MinValue is the default, so a caller can compare against it to tell
                // that no update time was ever recorded.
                return GetProperty(DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        #endregion

        #endregion

        #region Smart Scan

        /// <summary>
        /// Last smart scan events count
        /// </summary>
        public int LastSmartScanEventProcessed
        {
            get
            {
                // Zero is the default when no count has been stored.
                return this.GetProperty(0);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion

        #region Toast

        public DateTime LastEBTDisplay
        {
            get
            {
                // Defaults to DateTime.MinValue, which is earlier than any real display time.
                return this.GetProperty(DateTime.MinValue);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        public string EBTQueueItems
        {
            set
            {
                // Write-only: the value is handed to SetProperty, but this class has no getter for
                // it.
                this.SetProperty(value);
            }
        }

        #endregion

        #region Security Migration

        public string Language
        {
            get
            {
                // Falls back to "en" when no language is stored, while CountryCode falls back to
                // an empty string.
                return this.GetProperty("en");
            }
            set
            {
                this.SetProperty(value);
            }
        }

        public string CountryCode
        {
            get
            {
                return this.GetProperty(string.Empty);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        public bool IsAnounymous
        {
            get
            {
                // Read-only here with a false default; nothing in this class sets it.
                return this.GetProperty(false);
            }
        }

        DateTime EntitlementExpiryTime
        {
            get
            {
                return this.GetProperty(DateTime.MinValue);
            }
        }

        #endregion

        #region PowerSense

        public string PowerSense
        {
            set
            {
                // Write-only, like the other setter-only strings in this class.
                this.SetProperty(value);
            }
        }
        #endregion

        public DateTime ToasterNextStartDateTimeString
        {
            get
            {
                // Holds a DateTime rather than text, and reads as DateTime.MinValue when unset.
                return this.GetProperty(DateTime.MinValue);
            }
            set
            {
                SetProperty(value);
            }
        }

        #region AntivirusProtection

        public string RealTimeProtectionAVName
        {
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion

        public string EPPInstallDir
        {
            set
            {
                this.SetProperty(value);
            }
        }
        #region Breach Details
        public string BreachKey
        {
            set
            {
                this.SetProperty(value);
            }
        }
        public string BreachURL
        {
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion
        #region SMQuit

        /// <summary>
        /// Flag to indicate SM has exited
        /// </summary>
        public bool SMExited
        {
            get
            {
                // False until a caller sets it, so a fresh store reads as not exited.
                return this.GetProperty(false);
            }
            set
            {
                this.SetProperty(value);
            }
        }

        #endregion


        #region Power Management

        public string InitialPowerPlan
        {
            set
            {
                // Only a setter; the plan and its GUID are set separately, so nothing here ties
                // one to the other.
                SetProperty(value);
            }
        }

        public string InitialPowerPlanGuid
        {
            set
            {
                SetProperty(value);
            }
        }
        #endregion
    }
}
