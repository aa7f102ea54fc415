/*
 * Declares the activation, entitlement, install and license enums and the parameterless
 * notification delegates; several enums start at 1, so their default value 0 names no member.
 */
using log4net;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Interop;
using SMCommon;

namespace talnenia.Controller
{
    public enum ActivationResult
    {
        Success,
        Cancelled,
        Failed
    }

    public enum ActivationType
    {
        /// <summary>
        /// Starts at 1, so Service is 2 and Freemium 3; default(ActivationType) is 0 and matches no
        /// member.
        /// </summary>
        Trial = 1,
        Service,
        Freemium
    }

    public delegate void ProductActivatedDelegate();
    public delegate void ActiveProductChangedDelegate();

    public enum CategoryState
    {
        /// <summary>
        /// NotActive is 0 and the rest count up, ending with ActivateTrial at 5.
        /// </summary>
        NotActive = 0,
        Active,

        Activate,
        Reactivate,
        Upgrade,
        ActivateTrial
    }

    public enum EntitlementState
    {
        Unlicensed,
        Free,
        Paid
    }

    public delegate void EntitlementUpdatedDelegate();

    public enum InstallResult
    {
        Success,
        AlreadyInstalled,
        Cancelled,
        Failure
    }

    /// <summary>
    /// This has the same name as talnenia.Common.InstallType but different members, so which one is
    /// meant depends on the namespace in use.
    /// </summary>
    public enum InstallType
    {
        /// <summary>
        /// Install is 1, Update 2, Uninstall 3; 0 is not a member.
        /// </summary>
        Install = 1,
        Update,
        Uninstall
    }

    public enum LicenseState
    {
        /// <summary>
        /// Starts at 1, so Freemium is 6 and 0 names no state.
        /// </summary>
        Active = 1,
        Expired,
        NoKey,
        Trial,
        ExpiredTrial,
        Freemium
    }

    public enum TrialReminderState
    {
        /// <summary>
        /// Off is 0, so an unset value reads as Off; Expired is 3.
        /// </summary>
        Off = 0,
        Orange = 1,
        Red,
        Expired
    }
}
