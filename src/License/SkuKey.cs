/*
 * One licence entry as SOLNOTECLicenseFiles.parse reads it from a file name; isEntry is false when
 * the name is not a well-formed entry.
 */
namespace SOLNOTEC.License
{
    public class SkuKey
    {
        public string sku;
        public string key;
        public string id;
        public string version;
        public string bundle;
        public bool isEntry;
    }
}
