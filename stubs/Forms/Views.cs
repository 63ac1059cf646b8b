// Stand-in for Xamarin.Forms (views): Label with formatted text, Button, Entry, CheckBox, Image and
// image sources, BoxView and the tap gesture recognizer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public FormattedString FormattedText { get => Get<FormattedString>(); set => SetChild(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public double FontSize { get => Get<double>(); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public TextAlignment VerticalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public LineBreakMode LineBreakMode { get => Get(LineBreakMode.WordWrap); set => Set(value, LineBreakMode.WordWrap); }
        public double LineHeight { get => Get(-1.0); set => Set(value, -1.0); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        public FormattedString()
        {
            Spans = new OwnedList<Span>(this);
        }

        public IList<Span> Spans { get; }

        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
    }

    public class Button : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public double FontSize { get => Get<double>(); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public FontAttributes FontAttributes { get => Get<FontAttributes>(); set => Set(value); }
        public Color BorderColor { get => Get<Color>(); set => Set(value); }
        public double BorderWidth { get => Get(-1.0); set => Set(value, -1.0); }
        public int CornerRadius { get => Get(-1); set => Set(value, -1); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Entry : View
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Color PlaceholderColor { get => Get<Color>(); set => Set(value); }
        public Color TextColor { get => Get<Color>(); set => Set(value); }
        public double FontSize { get => Get<double>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
        public bool IsPassword { get => Get<bool>(); set => Set(value); }
        public bool IsReadOnly { get => Get<bool>(); set => Set(value); }
        public int MaxLength { get => Get(int.MaxValue); set => Set(value, int.MaxValue); }
        public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value, Keyboard.Default); }
    }

    public class CheckBox : View
    {
        public bool IsChecked { get => Get<bool>(); set => Set(value); }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsChecked))
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs());
        }
    }

    /// <summary>
    /// Carries no Value, unlike Xamarin.Forms, whose CheckedChangedEventArgs holds the new
    /// IsChecked state for handlers to read.
    /// </summary>
    public class CheckedChangedEventArgs : EventArgs
    {
    }

    public class Image : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => SetChild(value); }
        public Aspect Aspect { get => Get<Aspect>(); set => Set(value); }
    }

    public class BoxView : View
    {
    }

    public abstract class ImageSource : Element
    {
        // What the text screen shows after "img:".
        internal abstract string Describe();

        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };

        // The embedded resource must exist; a missing one gives no image (null).
        public static ImageSource FromResource(string resource, Assembly sourceAssembly)
        {
            // A null assembly or a resource that is not embedded gives null here, unlike
            // Xamarin.Forms, which falls back to the calling assembly and returns a stream-based
            // source without checking that the resource exists.
            if (resource == null || sourceAssembly == null || !sourceAssembly.GetManifestResourceNames().Contains(resource))
                return null;
            return new ResourceImageSource(resource);
        }

        public static implicit operator ImageSource(string source)
        {
            if (source == null)
                return null;
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        }

        public override string ToString() => Describe();
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get => Get<string>(); set => Set(value); }

        internal override string Describe() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get => Get<Uri>(); set => Set(value); }

        internal override string Describe() => Uri?.OriginalString;
    }

    internal sealed class ResourceImageSource : ImageSource
    {
        public ResourceImageSource(string resourceId)
        {
            ResourceId = resourceId;
        }

        public string ResourceId { get; }

        internal override string Describe() => ResourceId;
    }

    public sealed class FontImageSource : ImageSource
    {
        public string Glyph { get => Get<string>(); set => Set(value); }
        public Color Color { get => Get<Color>(); set => Set(value); }
        public string FontFamily { get => Get<string>(); set => Set(value); }
        public double Size { get => Get(30.0); set => Set(value, 30.0); }

        // icon:<code points in hex> plus the color when one is set.
        internal override string Describe()
        {
            var glyph = Glyph ?? "";
            var points = new List<string>();
            for (int i = 0; i < glyph.Length; i += char.IsSurrogatePair(glyph, i) ? 2 : 1)
                points.Add(char.ConvertToUtf32(glyph, i).ToString("X4"));
            return "icon:" + string.Concat(points) + (Color.IsDefault ? "" : " " + Color.Describe());
        }
    }

    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }

        public event EventHandler Tapped;

        internal bool IsActive => Tapped != null || Command != null;

        internal void SendTapped(View holder)
        {
            // Tapped is raised with EventArgs.Empty, unlike Xamarin.Forms, which passes
            // TappedEventArgs carrying CommandParameter.
            Tapped?.Invoke(holder, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }
}
