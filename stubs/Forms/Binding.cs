// Stand-in for Xamarin.Forms bindings: Binding and BindingMode, the live expression that follows
// the binding context and INotifyPropertyChanged along a dotted path, property accessors (plain
// and attached) and the value conversions shared with the XAML loader.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// This stub has only Default, TwoWay and OneTime; the Xamarin.Forms enum also has OneWay and
    /// OneWayToSource.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneTime
    }

    /// <summary>
    /// This stub's Binding has no Converter, ConverterParameter or StringFormat and no constructor
    /// taking a path, all of which the Xamarin.Forms Binding has; here values are converted only
    /// through Converters.To.
    /// </summary>
    public sealed class Binding
    {
        public string Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
    }

    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly PropertyAccessor property;
        readonly Binding binding;
        readonly string[] parts;
        readonly List<(INotifyPropertyChanged source, PropertyChangedEventHandler handler)> subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object leafOwner;
        PropertyInfo leaf;

        public BindingExpression(BindableObject target, PropertyAccessor property, Binding binding)
        {
            this.target = target;
            this.property = property;
            this.binding = binding;
            var path = (binding.Path ?? "").Trim();
            parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public string Key => property.Key;
        public bool HasSource => binding.Source != null;

        // Entry.Text and CheckBox.IsChecked are two-way unless the binding says otherwise.
        public bool IsTwoWay => binding.Mode == BindingMode.TwoWay
            || binding.Mode == BindingMode.Default && (target is Entry && property.Key == nameof(Entry.Text) || target is CheckBox && property.Key == nameof(CheckBox.IsChecked));

        // Reads the path from the source, listening to every object on the way, and sets the target.
        // A path that cannot be followed puts the target back to its default value.
        public void Apply()
        {
            foreach (var (source, handler) in subscriptions)
                source.PropertyChanged -= handler;
            subscriptions.Clear();
            leafOwner = null;
            leaf = null;
            object value = binding.Source ?? (property.Key == nameof(BindableObject.BindingContext) ? target.InheritedContext : target.BindingContext);
            bool ok = value != null || parts.Length == 0;
            for (int i = 0; ok && i < parts.Length; i++)
            {
                var owner = value;
                var part = parts[i];
                if (owner is INotifyPropertyChanged notifier && binding.Mode != BindingMode.OneTime)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                            Apply();
                    };
                    notifier.PropertyChanged += handler;
                    subscriptions.Add((notifier, handler));
                }
                var info = Reflect.FindProperty(owner.GetType(), part);
                if (info == null || !info.CanRead)
                {
                    ok = false;
                    break;
                }
                leafOwner = owner;
                leaf = info;
                value = info.GetValue(owner);
                ok = value != null || i == parts.Length - 1;
            }
            target.WithBinding(property.Key, () =>
            {
                if (!ok)
                {
                    property.Clear(target);
                    return;
                }
                object converted;
                try
                {
                    converted = Converters.To(value, property.Type);
                }
                catch (Exception)
                {
                    return;
                }
                property.Set(target, converted);
            });
        }

        public void WriteBack()
        {
            if (leaf == null || !leaf.CanWrite)
                return;
            try
            {
                leaf.SetValue(leafOwner, Converters.To(property.Get(target), leaf.PropertyType));
            }
            catch (Exception)
            {
            }
        }
    }

    // Gets and sets one property of a target: a CLR property, or an attached one through the
    // owner's static GetX / SetX methods.
    internal sealed class PropertyAccessor
    {
        Func<object, object> get;
        Action<object, object> set;

        public string Key { get; private set; }
        public Type Type { get; private set; }
        public bool CanSet => set != null;
        public bool CanGet => get != null;

        public static PropertyAccessor ForProperty(Type type, string name)
        {
            var info = Reflect.FindProperty(type, name);
            if (info == null)
                return null;
            return new PropertyAccessor
            {
                Key = name,
                Type = info.PropertyType,
                get = info.CanRead ? info.GetValue : (Func<object, object>)null,
                set = info.CanWrite && info.SetMethod.IsPublic ? info.SetValue : (Action<object, object>)null,
            };
        }

        public static PropertyAccessor ForAttached(Type owner, string name)
        {
            var setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
            if (setter == null)
                return null;
            var getter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
            return new PropertyAccessor
            {
                Key = owner.Name + "." + name,
                Type = setter.GetParameters()[1].ParameterType,
                get = getter == null ? (Func<object, object>)null : t => getter.Invoke(null, new[] { t }),
                set = (t, v) => setter.Invoke(null, new[] { t, v }),
            };
        }

        public object Get(object target) => get(target);

        public void Set(object target, object value) => set(target, value);

        public void Clear(object target) => (target as BindableObject)?.ClearValue(Key);
    }

    internal static class Reflect
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> properties = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        // The most derived public instance property of that name (a `new` property hides the base one).
        public static PropertyInfo FindProperty(Type type, string name) => properties.GetOrAdd((type, name), key =>
        {
            for (var t = key.Item1; t != null; t = t.BaseType)
            {
                var found = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == key.Item2 && p.GetIndexParameters().Length == 0);
                if (found != null)
                    return found;
            }
            return null;
        });
    }

    // Value conversions for bindings and XAML: strings to values (colors, thicknesses, grid lengths,
    // enums, named font sizes, static members such as LayoutOptions.Center), implicit operators
    // (string/Uri to ImageSource...) and plain conversions (int to string, int to double...).
    internal static class Converters
    {
        /// <summary>
        /// Only these four names are read here, and they are accepted for any double target, not
        /// just font sizes; the Xamarin.Forms font size converter also knows names such as Default,
        /// Micro, Body and Caption, and it applies only to font size properties.
        /// </summary>
        static readonly Dictionary<string, double> namedFontSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            ["Small"] = 14, ["Medium"] = 17, ["Large"] = 22, ["Title"] = 24,
        };

        public static object To(object value, Type type)
        {
            if (type == typeof(object))
                return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            type = underlying ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string s)
                return FromString(s, type);
            var implicitOperator = FindImplicit(type, value.GetType());
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new[] { value });
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new InvalidCastException($"Cannot convert {value.GetType().Name} to {type.Name}");
        }

        public static object FromString(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;
            type = Nullable.GetUnderlyingType(type) ?? type;
            var s = text.Trim();
            var inv = CultureInfo.InvariantCulture;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(double))
                return double.TryParse(s, NumberStyles.Float, inv, out var d) ? d : namedFontSizes.TryGetValue(s, out d) ? d : throw new FormatException($"\"{s}\" is not a number");
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(s, type, inv);
            // Only #hex text and static member names such as White become a Color here; the
            // Xamarin.Forms color converter also reads forms such as Color.Red and rgb(...).
            if (type == typeof(Color) && s.StartsWith("#"))
                return Color.FromHex(s);
            if (type == typeof(Thickness))
            {
                var n = Numbers(s);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : throw new FormatException($"\"{s}\" is not a Thickness");
            }
            if (type == typeof(Rectangle))
            {
                var n = Numbers(s);
                return n.Length == 4 ? new Rectangle(n[0], n[1], n[2], n[3]) : throw new FormatException($"\"{s}\" is not a Rectangle");
            }
            if (type == typeof(GridLength))
            {
                if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (s.EndsWith("*"))
                    return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), NumberStyles.Float, inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, NumberStyles.Float, inv));
            }
            if (type == typeof(Uri))
                return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type.IsAssignableFrom(typeof(List<string>)))
                return s.Split(',').Select(p => p.Trim()).ToList();
            // A public static field or property of that type with that name (LayoutOptions.Center, Color.White, Easing.SinOut...).
            var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(s, flags);
            if (field != null && type.IsAssignableFrom(field.FieldType))
                return field.GetValue(null);
            var prop = type.GetProperty(s, flags);
            if (prop != null && type.IsAssignableFrom(prop.PropertyType))
                return prop.GetValue(null);
            var implicitOperator = FindImplicit(type, typeof(string));
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new object[] { text });
            throw new FormatException($"Cannot convert \"{text}\" to {type.Name}");
        }

        static double[] Numbers(string s) => s.Split(',').Select(p => double.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();

        static MethodInfo FindImplicit(Type to, Type from) =>
            to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
    }
}
