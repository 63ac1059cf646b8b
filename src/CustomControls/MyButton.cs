/*
 * A Button subclass with an empty body, adding nothing to Button.
 */
using Xamarin.Forms;

namespace GARLALIO.CustomControls
{
    public class MyButton : Button
    {
    }
}
