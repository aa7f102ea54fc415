/*
 * Component ties one component type to the Product entitlement found for it and derives a
 * ComponentState from that product, which then drives the licensing, availability and visibility
 * checks. The constructor looks up the product, reads the state from the product's feature values
 * keyed by the component type, and marks the component selected from the command-line parameters.
 * Most properties then read either State or the Product, so both must be set before any property
 * is used.
 */
using System;
using talnenia.Common;
using talnenia.EntitlementDefinitions;
using talnenia.EntitlementDefinitions.Entitlements;

namespace talnenia.Controller
{
  public class Component
  {
    #region Properties
    public ApplicationConstants.ComponentType Type;
    public ComponentState State;
    public Boolean Selected;
    public Product Product;

    public bool IsLicensed
    {
      get
      {
        // Full and Trial components count as licensed when the product is an active paid or active
        // trial version. A Free component is licensed unless the product uses email activation and
        // the email is not yet confirmed. Any other state, such as Hide, is never licensed.
        if (this.State.In(ComponentState.Full, ComponentState.Trial))
        {
          return this.Product.IsActivePaidVersion || this.Product.IsActiveTrialVersion;
        }
        else if (State == ComponentState.Free)
        {
          bool req_email_conf = this.Product.IsEmailActivation;
          return !req_email_conf || this.Product.EmailConfirmed;
        }
        return false;
      }
    }

    public bool IsLicenseExpired => this.Product.IsLicenseExpired;
    public bool IsActivated => this.Product.IsActivated;

    public bool IsTrial => State == ComponentState.Trial;

    public bool IsFree => State == ComponentState.Free;

    public bool IsPerpetual => Product.IsPerpetualKey || Product.IsEmailActivation;

    public bool IsAvailable => State.In(ComponentState.Full, ComponentState.Trial, ComponentState.Free);

    public bool IsVisible => State != ComponentState.Hide;

    /// <summary>
    /// The component is also active when its type equals the product's own component type, even if
    /// its state is not one of the available states.
    /// </summary>
    public bool IsActive => IsAvailable || Type == Product.ComponentType;

    public bool UseFullDefs => Product.GetFeatureValue<bool>(EntitlementFeatureType.FullDefinitionsUsage);

    public bool IsSM => Type == ApplicationConstants.ComponentType.SystemMechanic;

    public bool IsPRO => Product.IsPRO;

    public bool IsSTD => Product.IsSTD;

    public bool IsSMUD => Product.IsSTD;

    public bool IsPG => Type == ApplicationConstants.ComponentType.PrivacyGuardian;

    public bool IsMK => Type == ApplicationConstants.ComponentType.MalwareKiller;

    public bool IsBP => Type == ApplicationConstants.ComponentType.ByePass;

    public bool IsSS => Type == ApplicationConstants.ComponentType.SystemShield;

    public bool IsSR => Type == ApplicationConstants.ComponentType.SearchAndRecover;

    public bool IsDS => Type == ApplicationConstants.ComponentType.DriveScrubber;

    public bool IsSCU => Type == ApplicationConstants.ComponentType.SCU;


    #endregion

    #region Constructor

    public Component(ApplicationConstants.ComponentType type, string cmSwtitch, string param)
    {
      this.Type = type;
      this.Product = EntitlementController.Products.GetProductForComponent(type);
      // When no product is found for the type, the component is treated as Full; otherwise the
      // product's feature value keyed by this type gives the state.
      this.State = this.Product == null ? ComponentState.Full : this.Product.GetFeatureValue<ComponentState>(type);
      // This must come after State is set, because IsAvailable reads it. Selected is true only
      // when param equals cmSwtitch exactly and the state is Full, Trial or Free.
      this.Selected = (param == cmSwtitch && this.IsAvailable);
    }

    #endregion

    internal T GetFeatureValue<T>(EntitlementFeatureType feature)
    {
      return this.Product.GetFeatureValue<T>(feature);
    }
  }
}
