// Stand-in for Plugin.InputKit: RadioButtonGroupView, a StackLayout-like container.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
    }
}
