// The host's part, as the Android head's MainActivity does it (Forms.Init, then LoadApplication(new App())),
// here on the text-mode stand-in device: it shows the app as text and reads taps and typing from the console.
using System;
using Xamarin.Forms.Platform.TextMode;

namespace GARLALIO.Droid
{
    public class MainActivity
    {
        public static void Main()
        {
            Xamarin.Forms.Forms.Init();
            Screen.Run(() => new App(), Console.In, Console.Out);
        }
    }
}
