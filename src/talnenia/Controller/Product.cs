/*
 * Models a licensed product and keeps it as JSON in one registry value per product subkey under a
 * root in HKEY_LOCAL_MACHINE. Its licence states are derived from the kept facts and the current
 * date. Products loads the subkeys of a root, skipping any that give no product or fail to parse,
 * and picks the product for a component. CategoryComponent turns a category's product into a
 * display state. The request classes carry the fields sent to the licence service, with the ids
 * typed as Guid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using talnenia.Common;
using talnenia.EntitlementDefinitions.Entitlements;

namespace talnenia.Controller
{
    /// <summary>
    /// One product as the licence service returns it and as it is kept under the entitlement
    /// root. Every licence state is derived from the kept facts and today's date.
    /// </summary>
    public class Product
    {
        #region Kept facts

        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ECommId { get; set; }
        public string EmailAddress { get; set; }
        public string SerialNumber { get; set; }
        public int SegmentId { get; set; }
        /// <summary>
        /// Last day of the licence, as yyyy-MM-dd; empty for a key that does not expire.
        /// </summary>
        public string ExpDateStr { get; set; }
        public string BaseUpdateUrl { get; set; }
        public bool IsNewVersionAvailable { get; set; }
        public DateTime LastCheck { get; set; }
        public bool EmailConfirmed { get; set; }

        /// <summary>
        /// Kept as the enum name; a name the enum lacks makes deserialization throw a
        /// JsonException, which the Products constructor catches, so that product is skipped.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ActivationType ActivationType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ApplicationConstants.ComponentType ComponentType { get; set; }

        /// <summary>
        /// Values are written as state names; a component the map does not name is resolved by
        /// GetFeatureValue(ComponentType).
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public Dictionary<ApplicationConstants.ComponentType, ComponentState> Components { get; set; }

        public List<Entitlement> Entitlements { get; set; }

        /// <summary>
        /// The property name is lower-case, so its JSON name is error; JSON without it leaves None,
        /// the enum's default.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EntitlementErrorCode error { get; set; }

        /// <summary>
        /// Set for the products of a read-only Products, whose Save writes nothing.
        /// </summary>
        [JsonIgnore]
        internal bool ReadOnly { get; set; }

        #endregion

        #region Licence states

        /// <summary>
        /// Having a serial is all that counts as activated; expiry and type are not checked here.
        /// </summary>
        [JsonIgnore]
        public bool IsActivated => !string.IsNullOrEmpty(SerialNumber);

        [JsonIgnore]
        public bool IsLicenseExpired
        {
            get
            {
                DateTime expDate;
                // An empty date never expires, and a date that does not parse as yyyy-MM-dd counts
                // as expired. Both sides are midnight dates, so the licence stays valid through
                // its last day and is expired from the next day on.
                return !string.IsNullOrEmpty(ExpDateStr)
                    && (!DateTime.TryParseExact(ExpDateStr, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expDate)
                        || DateTime.Today > expDate);
            }
        }

        [JsonIgnore]
        public bool IsSNValid => IsActivated && !IsLicenseExpired;

        [JsonIgnore]
        public bool IsFree => ActivationType == ActivationType.Freemium;

        /// <summary>
        /// Needs a serial, the Service type and no expiry date; a Trial key with no date is not
        /// perpetual.
        /// </summary>
        [JsonIgnore]
        public bool IsPerpetualKey => IsActivated && ActivationType == ActivationType.Service && string.IsNullOrEmpty(ExpDateStr);

        [JsonIgnore]
        public bool IsActivePaidVersion => ActivationType == ActivationType.Service && IsSNValid;

        [JsonIgnore]
        public bool IsActiveTrialVersion => ActivationType == ActivationType.Trial && IsSNValid;

        [JsonIgnore]
        public LicenseState LicenseState
        {
            get
            {
                // Freemium is returned without looking at the serial. Trial and Service both give
                // NoKey when there is no serial, and differ only when the date has passed: an
                // expired Trial gives ExpiredTrial, an expired Service gives Expired.
                switch (ActivationType)
                {
                    case ActivationType.Freemium:
                        return LicenseState.Freemium;
                    case ActivationType.Trial:
                        return IsActivated ? (IsLicenseExpired ? LicenseState.ExpiredTrial : LicenseState.Trial) : LicenseState.NoKey;
                    case ActivationType.Service:
                        return IsActivated ? (IsLicenseExpired ? LicenseState.Expired : LicenseState.Active) : LicenseState.NoKey;
                }
                // Any ActivationType the switch does not name also gives NoKey.
                return LicenseState.NoKey;
            }
        }

        /// <summary>
        /// False when there is no entry for the feature or its Data is not a bool.
        /// </summary>
        [JsonIgnore]
        public bool IsEmailActivation => GetFeatureValue<bool>(EntitlementFeatureType.Feature_EmailSerialActivation);

        [JsonIgnore]
        public bool IsSCU => IsProduct(ApplicationConstants.SCUProductId);

        [JsonIgnore]
        public bool IsPRO => IsProduct(ApplicationConstants.SMPROProductId);

        [JsonIgnore]
        public bool IsSTD => IsProduct(ApplicationConstants.SMSTDProductId);

        /// <summary>
        /// A kept key that the service last answered with an error needs repairing.
        /// </summary>
        public bool IsRepairCase()
        {
            // Only None counts as no error, and a product with no serial is never a repair case.
            return IsActivated && error != EntitlementErrorCode.None;
        }

        #endregion

        public T GetFeatureValue<T>(EntitlementFeatureType feature)
        {
            var entitlement = Entitlements?.FirstOrDefault(e => e.Key == feature);
            // The first entry with the key wins. The type test needs Data to be a boxed T already:
            // a long 30 asked for as int gives 0, which is why Entitlement converts Data when it
            // is read.
            return entitlement?.Data is T ? (T)entitlement.Data : default(T);
        }

        /// <summary>
        /// The state of a component this product carries; its own component is Full unless named,
        /// any other component it does not name is hidden.
        /// </summary>
        public T GetFeatureValue<T>(ApplicationConstants.ComponentType componentType)
        {
            ComponentState state;
            // Example: a product whose ComponentType is SystemMechanic and whose Components is
            // null gives Full for SystemMechanic and Hide for SCU.
            if (Components == null || !Components.TryGetValue(componentType, out state))
                state = componentType == ComponentType ? ComponentState.Full : ComponentState.Hide;
            // T is expected to be ComponentState; the state is boxed and unboxed to T.
            return (T)(object)state;
        }

        public bool ConfirmEmail(string serial)
        {
            // IsActivated is tested before Equals, so SerialNumber is not null there. The serial
            // match ignores case, and a null serial gives false.
            if (!IsEmailActivation || !IsActivated || !SerialNumber.Equals(serial, StringComparison.OrdinalIgnoreCase))
                return false;

            EmailConfirmed = true;
            // On a read-only product the flag is set in memory only, because Save writes nothing;
            // true is still returned.
            Save();
            return true;
        }

        /// <summary>
        /// Keeps this product under the entitlement root, one subkey per product id.
        /// </summary>
        public void Save()
        {
            // Without an id there is no subkey name, so nothing is written.
            if (ReadOnly || string.IsNullOrEmpty(ProductId))
                return;

            // The id is lower-cased for the subkey name; CreateSubKey opens the key when it
            // already exists, so saving again overwrites the same value.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ApplicationConstants.EntitlementRootPath + @"\" + ProductId.ToLower()))
            {
                // Only the kept facts are written; the JsonIgnore properties are derived again
                // after reading.
                key.SetValue(Products.ValueName, JsonConvert.SerializeObject(this), RegistryValueKind.String);
            }
        }

        private bool IsProduct(string productId)
        {
            // Equals is called on the constant, so a null ProductId gives false rather than an
            // exception.
            return productId.Equals(ProductId, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The products kept under a registry root. A read-only list never writes.
    /// </summary>
    public class Products : List<Product>
    {
        /// <summary>
        /// The value name that both Save and the Products constructor use inside each product
        /// subkey.
        /// </summary>
        internal const string ValueName = "Product";

        public Products(string rootPath, bool readOnly)
        {
            // The root is opened for reading whatever readOnly says; when the root does not exist
            // the list stays empty.
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(rootPath, false))
            {
                if (root == null)
                    return;

                foreach (string name in root.GetSubKeyNames())
                {
                    using (RegistryKey key = root.OpenSubKey(name, false))
                    {
                        try
                        {
                            // A missing or non-string value becomes an empty string, which gives
                            // no product and is skipped just below.
                            var product = JsonConvert.DeserializeObject<Product>(key?.GetValue(ValueName) as string ?? string.Empty);
                            if (product == null)
                                continue;
                            // Each product carries the flag, so its own Save honours the list's
                            // read-only state.
                            product.ReadOnly = readOnly;
                            Add(product);
                        }
                        catch (JsonException ex)
                        {
                            // Bad JSON in one subkey is logged and drops only that product; the
                            // loop goes on to the next subkey.
                            Logging.Log(ex);
                        }
                    }
                }
            }
        }

        public Product GetProductForComponent(ApplicationConstants.ComponentType componentType)
        {
            // A product whose own ComponentType matches is preferred. Otherwise the first product
            // in subkey order that does not hide the component is returned, and null when none
            // fits. Example: asking for PrivacyGuardian with one SystemMechanic product whose
            // Components maps PrivacyGuardian to Trial returns that product.
            return Find(p => p.ComponentType == componentType)
                ?? Find(p => p.GetFeatureValue<ComponentState>(componentType) != ComponentState.Hide);
        }
    }

    public enum CategoryType
    {
        Performance,
        Privacy,
        Antivirus,
        Passwords,
        SCU,
        SMFree
    }

    /// <summary>
    /// One category slot: the component of the category's product. With no product it is neither
    /// licensed nor active.
    /// </summary>
    public class CategoryComponent : Component
    {
        /// <summary>
        /// These members hide the base ones with new, so code that holds this object as a Component
        /// gets the base Type, IsLicensed, IsActive, IsSCU and State, not these.
        /// </summary>
        public new CategoryType Type { get; }

        public CategoryComponent(CategoryType type)
            : base(ComponentOf(type), null, null)
        {
            Type = type;
        }

        /// <summary>
        /// Without a product these return false without asking the base.
        /// </summary>
        public new bool IsLicensed => Product != null && base.IsLicensed;

        public new bool IsActive => Product != null && base.IsActive;

        public bool IsSMFree => Product?.IsFree ?? false;

        public new bool IsSCU => Type == CategoryType.SCU;

        public new CategoryState State
        {
            // Checked in order: no product gives NotActive, licensed gives Active, and a free
            // product gives Upgrade. An expired paid licence then gives Reactivate and an expired
            // trial ActivateTrial; anything else, such as NoKey, gives Activate. Example: a Trial
            // product past its date that is not licensed is not free and is ExpiredTrial, so it
            // gives ActivateTrial.
            get
            {
                if (Product == null)
                    return CategoryState.NotActive;
                if (IsLicensed)
                    return CategoryState.Active;
                if (Product.IsFree)
                    return CategoryState.Upgrade;
                switch (Product.LicenseState)
                {
                    case LicenseState.Expired:
                        return CategoryState.Reactivate;
                    case LicenseState.ExpiredTrial:
                        return CategoryState.ActivateTrial;
                }
                return CategoryState.Activate;
            }
        }

        /// <summary>
        /// Performance and SMFree both fall through to SystemMechanic, as does any other value the
        /// switch does not name.
        /// </summary>
        private static ApplicationConstants.ComponentType ComponentOf(CategoryType type)
        {
            switch (type)
            {
                case CategoryType.Privacy:
                    return ApplicationConstants.ComponentType.PrivacyGuardian;
                case CategoryType.Antivirus:
                    return ApplicationConstants.ComponentType.SystemShield;
                case CategoryType.Passwords:
                    return ApplicationConstants.ComponentType.ByePass;
                case CategoryType.SCU:
                    return ApplicationConstants.ComponentType.SCU;
            }
            return ApplicationConstants.ComponentType.SystemMechanic;
        }
    }

    #region Licence service requests

    /// <summary>
    /// ProductId and ECommId are Guids here while Product keeps them as strings, so they must parse
    /// as GUIDs to fill a request.
    /// </summary>
    public class ValidateRequests
    {
        public string MachineID { get; set; }
        public Guid ProductId { get; set; }
        public Guid ECommId { get; set; }
        public string DeviceName { get; set; }
        public string LicenseKey { get; set; }
        public string ProductVersion { get; set; }
    }

    public class ActivateRequests
    {
        public string MachineID { get; set; }
        public string LicenseKey { get; set; }
        public string UserId { get; set; }
        public Guid ProductId { get; set; }
        public Guid ECommId { get; set; }
        public string ProductVersion { get; set; }
        public string Language { get; set; }
        public string DeviceName { get; set; }
    }

    public class InitilizeRequest
    {
        public string MachineID { get; set; }
        public Guid ECommId { get; set; }
        public Guid ProductId { get; set; }
        public string DeviceName { get; set; }
        public string Language { get; set; }
        public string ProductVersion { get; set; }
    }

    #endregion
}
