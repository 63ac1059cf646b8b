/*
 * Reports whether the device currently has internet access.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARLALIO
{
    public class NetWorkService
    {
        public static bool HasNetwork
        {
            get
            {
                // Only NetworkAccess.Internet counts; constrained, local or no access all read as
                // offline.
                return Connectivity.NetworkAccess == NetworkAccess.Internet;
            }
        }
    }
}
