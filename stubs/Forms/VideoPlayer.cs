// Stand-in for Octane.Xamarin.Forms.VideoPlayer: a view holding its video source (set from a
// Uri); the text screen shows the source.
using System;

namespace Octane.Xamarin.Forms.VideoPlayer
{
    public class VideoSource
    {
        readonly string url;

        VideoSource(string url)
        {
            this.url = url;
        }

        public static VideoSource FromUri(Uri uri) => new VideoSource(uri.OriginalString);

        public static implicit operator VideoSource(Uri uri) => uri == null ? null : FromUri(uri);

        public override string ToString() => url;
    }

    public class VideoPlayer : global::Xamarin.Forms.View
    {
        public VideoSource Source { get => Get<VideoSource>(); set => Set(value); }
        public bool AutoPlay { get => Get<bool>(); set => Set(value); }
    }
}
