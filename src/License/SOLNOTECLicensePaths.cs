/*
 * Holds the shared names for license storage: the folder tree under the user data path, the flag
 * file names, the ~ field separator and the reserved key values written into entry names.
 */
namespace SOLNOTEC.License
{
    public static class SOLNOTECLicensePaths
    {
        public const string cBundlePrefix = "SOLNOTEC.SOLNOTEC.";
        public const string cToolkit = "Toolkit";

        public const string cRoot = "/user/Data/ThirdParty/SOLNOTEC";
        public const string cExtensions = cRoot + "/extensions";
        public const string cForce = cRoot + "/force";
        public const string cDebug = cRoot + "/debug";

        public const string cDevelopment = "SOLNOTEC.Development.flag";

        public const string cSiteSku = "SOLNOTEC.SOLNOTEC.Site";

        public const string cAll = "ALL";

        public const char cSep = '~';

        public const string cBadKey = "INVALID-KEY";
        public const string cNoKey = "NO-KEY";
        public const string cFreeKey = "FREE";

        /// <summary>
        /// The bundles isBundle recognizes; a bundle's sku is its name with cBundlePrefix in front.
        /// </summary>
        public static readonly string[] cBundles =
        {
            "FutureAutomation",
        };
    }
}
