/*
 * Holds the API endpoint, its development variant and a license key as settable strings.
 */
namespace ValsaNo
{
    public class AppConfiguration
    {
        public string CellarAPIEndPoint { get; set; }
        public string CellarAPIEndPointDev { get; set; }
        public string SyncFusionLicenseKey { get; set; }
    }
}
