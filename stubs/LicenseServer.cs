// Stand-in for the licence server, which can't be had here: it refuses every key.
namespace LicenseService
{
    public static class LicenseServer
    {
        public static bool Accepts(string productId, string licenseKey)
        {
            return false;
        }
    }
}
