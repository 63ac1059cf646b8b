// Stand-in for Xamarin.Forms (values): Color, Thickness, LayoutOptions, GridLength, Rectangle,
// Easing, Keyboard and the enums the app's XAML and code use.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool isSet;

        /// <summary>
        /// Components are stored as given, with no clamping, unlike Xamarin.Forms, which clamps R,
        /// G, B and A each to the range 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
            isSet = true;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !isSet;

        /// <summary>
        /// Here Default is the all-zero struct, told apart from Transparent only by IsDefault,
        /// unlike Xamarin.Forms, where Default reports -1 for R, G, B and A.
        /// </summary>
        public static readonly Color Default = default;
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Gray = FromHex("#808080");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color OrangeRed = FromHex("#FF4500");
        public static readonly Color Yellow = FromHex("#FFFF00");

        // #RGB, #ARGB, #RRGGBB or #AARRGGBB.
        public static Color FromHex(string hex)
        {
            var h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4)
                h = string.Concat(h.Select(c => new string(c, 2)));
            if (h.Length == 6)
                h = "FF" + h;
            if (h.Length != 8 || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return Default;
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }

        // The name of a named color, else #RRGGBB (or #AARRGGBB when not opaque).
        internal string Describe()
        {
            var self = this;
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.Name != nameof(Default) && f.FieldType == typeof(Color) && ((Color)f.GetValue(null)).Equals(self));
            if (named != null)
                return named.Name;
            int C(double d) => (int)Math.Round(d * 255);
            return A >= 1 ? $"#{C(R):X2}{C(G):X2}{C(B):X2}" : $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }

        public bool Equals(Color other) => isSet == other.isSet && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(isSet, R, G, B, A);
        /// <summary>
        /// Gives "Default", a field name such as "Red" or a hex string, unlike Xamarin.Forms, whose
        /// Color.ToString lists the A, R, G and B values.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : Describe();
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength
    {
        /// <summary>
        /// A negative or NaN value is accepted here, unlike Xamarin.Forms, whose GridLength
        /// constructor throws an ArgumentException for it.
        /// </summary>
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double value) => new GridLength(value);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    /// <summary>
    /// Each easing here holds only a name and no curve, unlike Xamarin.Forms, whose Easing wraps a
    /// function that its Ease method applies.
    /// </summary>
    public sealed class Easing
    {
        readonly string name;

        Easing(string name)
        {
            this.name = name;
        }

        public static readonly Easing SinIn = new Easing(nameof(SinIn));
        public static readonly Easing SinOut = new Easing(nameof(SinOut));

        public override string ToString() => name;
    }

    public sealed class Keyboard
    {
        readonly string name;

        Keyboard(string name)
        {
            this.name = name;
        }

        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Chat { get; } = new Keyboard(nameof(Chat));

        public override string ToString() => name;
    }

    public enum StackOrientation { Vertical, Horizontal }

    public enum ScrollOrientation { Vertical, Horizontal }

    public enum ScrollBarVisibility { Default, Never }

    public enum TextAlignment { Start, Center, End }

    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, TailTruncation }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public enum ListViewSelectionMode { None, Single }

    public enum SeparatorVisibility { Default, None }

    public enum ListViewCachingStrategy { RetainElement, RecycleElementAndDataTemplate }

    public enum ScrollToPosition { MakeVisible, Start, Center }

    public enum FlexDirection { Column, Row }

    public enum FlexJustify { Start, Center, SpaceBetween, SpaceEvenly }

    public enum FlexAlignItems { Stretch, Center }

    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, All = 15 }

    public enum ItemsLayoutOrientation { Horizontal }

    public enum SnapPointsAlignment { Start, Center }

    public enum SnapPointsType { None, MandatorySingle }

    /// <summary>
    /// Only Flyout is defined here, so it is also the zero value, unlike Xamarin.Forms, whose enum
    /// starts with Disabled and also has Locked.
    /// </summary>
    public enum FlyoutBehavior { Flyout }

    public enum FlyoutHeaderBehavior { Default, Fixed }
}
