/*
 * This library's settings, embedded as a resource and not compiled; SOLNOTECLicenseFiles reads
 * them with driverVersion and licenseRequired.
 */
namespace SOLNOTEC
{
    static class SOLNOTECInfo
    {
        static readonly string[,] settings =
        {
            { "SOLNOTEC.versionString", "1.0" },
            { "SOLNOTEC.licenseRequired", "yes" },
        };
    }
}
