using Xamarin.Forms;

namespace GARLALIO
{
    // Platform-specific effect for safe area padding
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        /// <summary>
        /// Resolved by group and effect name; the platform export must match exactly.
        /// </summary>
        public SafeAreaPaddingEffect() : base("TP.SafeAreaPaddingEffect")
        {
        }
    }
}
