/*
 * An Entry with an extra BorderColor auto-property; setting it raises no change notification.
 */
using Xamarin.Forms;

namespace GARLALIO.CustomControls
{
    public class CustomEntry : Entry
    {
        public Color BorderColor { get; set; }
    }
}
