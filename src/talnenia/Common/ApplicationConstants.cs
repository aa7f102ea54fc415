/*
 * Collects shared identifiers as static fields: registry root paths, lowercase application id
 * strings, product id and display-name constants, commerce ids, message delimiters and a component
 * enumeration. The registry roots are built from TalneniaFolderPaths.CompanyNameFolder. The first
 * use of this class therefore also runs that class's static setup, which reads the current
 * process's main module and may set process environment variables. Const fields are copied into
 * callers when compiled, while the static fields are read at run time and can be reassigned.
 */
using System;

namespace talnenia.Common
{
    public static class ApplicationConstants
    {
        public static string EntitlementServiceHost = @"entitlement.vendor.example";

        /// <summary>
        /// Appends a subkey to a root from CommonConstants, which must already be initialized when
        /// this class loads.
        /// </summary>
        public static readonly string APWindowPosition = CommonConstants.SystemMechanicObject + @"\ActivePOP";
        /// <summary>
        /// Lowercased once at type load so callers can compare against lowercase ids with plain
        /// string equality. This id carries no braces while the ones below keep theirs, and the two
        /// forms compare unequal as strings.
        /// </summary>
        public static readonly string SMUD_ApplicationId = @"4A717CCD-6B33-4902-83A3-1AD1053B6A06".ToLower();
        public static readonly string SMX_ApplicationId = @"{D6EDF158-35EA-467B-9177-96240E314389}".ToLower();
        public static readonly string PG_ApplicationId = @"{52803DFD-DED2-4E28-B285-C21AE3CB07BF}".ToLower();
        public static readonly string MK_ApplicationId = @"{C0E42EAD-D4C5-4CCD-91DF-3AA3AA9DC2A9}".ToLower();
        public static readonly string BP_ApplicationId = @"{86D47760-C265-4bb6-88E8-CE077A7D3E2C}".ToLower();
        public static readonly string SS_ApplicationId = @"{2BA6DD1F-0CA7-4b76-B9CA-93D210CEAF5C}".ToLower();
        public static readonly string SR_ApplicationId = @"{A899EEF5-7E41-4428-8AFB-DE2DCA89BE48}".ToLower();
        public static readonly string DS_ApplicationId = @"{49BE6CB6-C4DB-4ff8-8C47-F3D0EE9F3B5C}".ToLower();
        /// <summary>
        /// Kept as a Guid rather than a string, so comparisons use Guid equality, which ignores
        /// case and braces.
        /// </summary>
        public static Guid NU_ApplicationId = new Guid(@"{54670FC7-08A0-444a-97A6-1BC0C96ECD4A}");

        /// <summary>
        /// Product ids are uppercase, brace-free consts; talneniaAppId below derives the lowercase
        /// form of one of them.
        /// </summary>
        public const string SMUDProductId = "A50DE83F-EFEC-48D0-B4DC-3E98620FC509";
        public const string SMSTDProductId = "5488CB36-BE62-4606-B07B-2EE938868BD1";
        public const string SMPROProductId = "88A8C50E-B46F-4067-B6D0-771DC3CCD0BE";
        public const string SMFreeProductId = "3ABD7AE4-8887-4599-86DF-F9077508A5A4";
        public const string SMUltimatePoductId = "2BF70007-7219-459C-B4BC-BD61FA43FE8A";
        public const string SMBusinessPoductId = "6C18E3B4-563E-487A-BB11-5B080F94838F";
        public const string PGProductId = "1E38E75F-AC2C-4B27-ADA5-C0EA08862383";
        public const string MKProductId = "A852BE1C-512F-49B9-A420-541AA6FB2FEB";
        public const string BPProductId = "EED7C0B1-1E12-4709-AB58-2551B1243F42";
        public const string SSProductId = "882362E0-C71A-411B-B16F-46D1B66E1890";
        public const string SRProductId = "82BE6A80-BFDC-4AF6-BEA4-5A7EA8B7784F";
        public const string DSProductId = "D8CA18B1-497E-4625-BCB2-4BFE856A9B32";
        public const string SCUProductId = "918D30D3-AD9B-43A8-9EF7-463075DC93CD";
        public const string SCUInstallerGUID = "{78B3977C-FE07-4D6C-8ECB-614482F24494}";

        /// <summary>
        /// Display names, fixed at compile time as consts.
        /// </summary>
        public const string SMUDProductName = "System Mechanic Ultimate Defense";
        public const string SMPROProductName = "System Mechanic Professional";
        public const string SMSTDProductName = "System Mechanic";
        public const string SMFreeProductName = "System Mechanic Free";
        public const string PGProductName = "Privacy Guardian";
        public const string MKProductName = "Malware Killer";
        public const string BPProductName = "Bye Pass";
        public const string SSProductName = "System Shield";
        public const string SRProductName = "Search and Recover";
        public const string DSProductName = "Drive Scrubber";
        public const string SCUProductName = "System Checkup";

        /// <summary>
        /// Commerce ids are mutable static strings, not consts.
        /// </summary>
        public static string talneniaECommId = @"iolotstdemo";
        public static string talneniaRetailECommId = @"talnenia-prod";
        public static string ECommIdAolUS = @"talnenia-aol";
        public static string ECommIdAolUK = @"talnenia-aol-uk";
        public static string ECommIdAolDE = @"talnenia-aol-de";
        public static string ECommIdYahooUS = @"talnenia-yahoo";
        public static string ECommIdYahooUK = @"talnenia-yahoo-uk";

        /// <summary>
        /// Relative key paths; no registry hive is chosen here, so readers pick the hive and
        /// registry view.
        /// </summary>
        public static string AppRegistryRootPath = @"SOFTWARE\" + TalneniaFolderPaths.CompanyNameFolder;
        /// <summary>
        /// A fixed literal that does not follow CompanyNameFolder if that field changes.
        /// </summary>
        public static string SCUAppRegistryRootPath = @"SOFTWARE\talnenia\Product\{56E352DD-0F55-418a-A367-C6ABFAEF9EFD}";
        /// <summary>
        /// Shares its base with AppRegistryRootPath, one level below CurrentVersion.
        /// </summary>
        public static string EntitlementRootPath = @"SOFTWARE\" + TalneniaFolderPaths.CompanyNameFolder + @"\CurrentVersion\Entitlement";

        /// <summary>
        /// Held as char arrays so they can be passed directly to string.Split.
        /// </summary>
        public static char[] EventMessagesDelimiter = "\b".ToCharArray(); // Backspace
        public static char[] EventMessageDelimiter = "|".ToCharArray(); // '|'

        /// <summary>
        /// The product whose ids stand in when no product is active.
        /// </summary>
        public static string talneniaAppId = SMSTDProductId.ToLower();
        /// <summary>
        /// Kept as a string, not a number.
        /// </summary>
        public static string PostUpdateUrlId = "222";

        /// <summary>
        /// Members take the implicit values 0 to 7 in declaration order, so inserting one shifts
        /// the values of every later member.
        /// </summary>
        public enum ComponentType
        {
            SystemMechanic,
            PrivacyGuardian,
            MalwareKiller,
            ByePass,
            SystemShield,
            SearchAndRecover,
            DriveScrubber,
            SCU
        }
    }
}
