/*
 * Empty class with a no-op constructor and no other members.
 */
using Xamarin.Forms;

namespace GARLALIO.螢幕控制
{
    class Keyboard
    {
        public Keyboard()
        {
        }
    }
}
