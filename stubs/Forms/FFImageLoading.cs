// Stand-in for FFImageLoading (Forms and Svg.Forms): cached images are plain images with
// placeholders.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource ErrorPlaceholder { get => Get<ImageSource>(); set => Set(value); }
        public ImageSource LoadingPlaceholder { get => Get<ImageSource>(); set => Set(value); }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
