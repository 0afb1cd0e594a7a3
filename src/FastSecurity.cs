using System;
using LicenseService;
using Xamarin.Essentials;

namespace NorroVik
{
    /// <summary>
    /// Asks the license server about the key; 1 means accepted, 0 refused.
    /// </summary>
    public class FastSecurity
    {
        /// <summary>
        /// Checks the key stored under KeyLicense; no stored key is refused without asking.
        /// </summary>
        public int CheckLicense()
        {
            string licenseKey = Preferences.Get("KeyLicense", "");
            if (String.IsNullOrWhiteSpace(licenseKey))
            {
                return 0;
            }
            return LicenseServer.Accepts(Preferences.Get("ProductId", ""), licenseKey) ? 1 : 0;
        }

        /// <summary>
        /// Stores the key only when the server accepts it; an empty key is refused without asking.
        /// </summary>
        public int ActivateLicenseKey(string licenseKey)
        {
            if (String.IsNullOrWhiteSpace(licenseKey) || !LicenseServer.Accepts(Preferences.Get("ProductId", ""), licenseKey))
            {
                return 0;
            }
            Preferences.Set("KeyLicense", licenseKey);
            return 1;
        }
    }
}
