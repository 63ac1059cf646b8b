// Stand-in for Stormlion.PhotoBrowser: Show puts the first photo's URL on the text screen, Close
// takes it away.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform.TextMode;

namespace Stormlion.PhotoBrowser
{
    public class Photo
    {
        public string URL { get; set; }
    }

    public class PhotoBrowser
    {
        public List<Photo> Photos { get; set; }
        public Action<int> ActionButtonPressed { get; set; }
        public bool EnableGrid { get; set; }

        public void Show() => Overlays.ShowPhoto(Photos?.FirstOrDefault()?.URL ?? "");

        public static void Close() => Overlays.ShowPhoto(null);
    }
}
