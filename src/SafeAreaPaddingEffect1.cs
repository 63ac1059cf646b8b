using Xamarin.Forms;

namespace GARLALIO
{
    // Platform-specific effect for safe area padding
    public class SafeAreaPaddingEffect1 : RoutingEffect
    {
        /// <summary>
        /// A separate effect id from SafeAreaPaddingEffect, resolved to its own platform effect.
        /// </summary>
        public SafeAreaPaddingEffect1() : base("TP.SafeAreaPaddingEffect1")
        {
        }
    }
}
