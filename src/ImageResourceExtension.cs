/*
 * A XAML markup extension that turns a resource name, given as Source or as element content, into
 * an ImageSource. The image is loaded from the embedded resources of the assembly that holds this
 * class, and a missing Source yields null.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO
{
    /// <summary>
    /// XAML用嵌入圖片，例如 {local:ImageResource GARLALIO.image.loginback.png}
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
