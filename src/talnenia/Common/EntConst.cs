/*
 * Names the keys of entitlement fields as readonly strings; any lookup that compares keys
 * case-sensitively needs these exact spellings, including the all-lowercase ones.
 */
namespace talnenia.Common
{
    public static class EntConst
    {
        public static readonly string Ent_ProductId = @"ProductId";
        public static readonly string Ent_ECommId = @"ecomm";
        public static readonly string Ent_BrandId = @"BrandId";
        public static readonly string Ent_SerialNumber = @"SerialNumber";
        public static readonly string Ent_Email = @"Email";
        public static readonly string Ent_Name = @"Name";
        public static readonly string Ent_ExpDate = @"ExpirationDate";
        public static readonly string Ent_Renew = @"Renew";
        public static readonly string Ent_InApp = @"InAppPurchase";
        /// <summary>
        /// Lowercase, unlike most keys here.
        /// </summary>
        public static readonly string Ent_Language = @"language";
        public static readonly string Ent_Locale = @"locale";
    }
}
