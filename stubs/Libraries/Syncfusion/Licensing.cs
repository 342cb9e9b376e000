// Stand-in for Syncfusion.Licensing: registering the licence key of the Syncfusion controls. No
// key is valid here (none is made, and there is no licence service), so every key is refused and
// the controls run unlicensed, as they do with a wrong key.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            Console.Error.WriteLine("Syncfusion: the licence key is not valid; the controls run unlicensed.");
        }
    }
}
