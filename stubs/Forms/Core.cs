// Stand-in for Xamarin.Forms (core): bindable objects, the element tree, name scopes, styles,
// resources, OnPlatform, effects, commands, MessagingCenter, Device and Forms.Init.
// Properties only hold values; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms.Platform.TextMode;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    // Holds property values by name, the binding context (inherited down the tree unless set
    // locally) and the bindings set on it.
    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<BindableObject> owned = new List<BindableObject>();
        internal readonly Dictionary<string, BindingExpression> Bindings = new Dictionary<string, BindingExpression>();
        internal NameScope NameScope;
        internal string ApplyingBinding;
        object localContext, inheritedContext;
        bool hasLocalContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get { return hasLocalContext ? localContext : inheritedContext; }
            set
            {
                if (ApplyingBinding != nameof(BindingContext))
                    Bindings.Remove(nameof(BindingContext));
                var old = BindingContext;
                localContext = value;
                hasLocalContext = true;
                if (!Equals(old, value))
                    ContextChanged();
            }
        }

        internal object InheritedContext => inheritedContext;

        internal void SetInheritedContext(object value)
        {
            var old = BindingContext;
            inheritedContext = value;
            if (Bindings.TryGetValue(nameof(BindingContext), out var binding))
                binding.Apply();
            else if (!hasLocalContext && !Equals(old, value))
                ContextChanged();
        }

        void ContextChanged()
        {
            foreach (var binding in Bindings.Values.ToList())
                if (binding.Key != nameof(BindingContext) && !binding.HasSource)
                    binding.Apply();
            List<BindableObject> children;
            lock (owned)
                children = owned.ToList();
            foreach (var child in children)
                child.SetInheritedContext(BindingContext);
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected T Get<T>(T defaultValue = default, [CallerMemberName] string name = null)
        {
            return GetValue(name, defaultValue);
        }

        protected bool Set<T>(T value, T defaultValue = default, [CallerMemberName] string name = null)
        {
            return SetValue(name, value, defaultValue);
        }

        // For properties whose value is part of the tree (Content, Source, View...): the value
        // gets this object as parent and inherits its binding context.
        protected bool SetChild<T>(T value, [CallerMemberName] string name = null) where T : class
        {
            var old = GetValue<T>(name, null);
            if (!SetValue(name, value, null))
                return false;
            Disown(old);
            Adopt(value);
            return true;
        }

        internal T GetValue<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var v) ? (T)v : defaultValue;
        }

        internal bool SetValue<T>(string key, T value, T defaultValue)
        {
            lock (values)
            {
                var current = values.TryGetValue(key, out var v) ? (T)v : defaultValue;
                if (EqualityComparer<T>.Default.Equals(current, value))
                    return false;
                values[key] = value;
            }
            Changed(key);
            return true;
        }

        internal void ClearValue(string key)
        {
            if (key == nameof(BindingContext))
            {
                var old = BindingContext;
                hasLocalContext = false;
                localContext = null;
                if (!Equals(old, BindingContext))
                    ContextChanged();
                return;
            }
            bool removed;
            lock (values)
                removed = values.Remove(key);
            if (removed)
                Changed(key);
        }

        void Changed(string key)
        {
            // A value set from code replaces a one-way binding; a two-way binding writes it back.
            if (ApplyingBinding != key && Bindings.TryGetValue(key, out var binding))
            {
                if (binding.IsTwoWay)
                    binding.WriteBack();
                else
                    Bindings.Remove(key);
            }
            OnPropertyChanged(key);
        }

        internal void SetBinding(PropertyAccessor property, Binding binding)
        {
            var expression = new BindingExpression(this, property, binding);
            Bindings[property.Key] = expression;
            expression.Apply();
        }

        internal void WithBinding(string key, Action action)
        {
            var previous = ApplyingBinding;
            ApplyingBinding = key;
            try
            {
                action();
            }
            finally
            {
                ApplyingBinding = previous;
            }
        }

        internal void Adopt(object child)
        {
            if (!(child is BindableObject b) || b == this)
                return;
            lock (owned)
                owned.Add(b);
            if (b is Element e && this is Element parent)
                e.Parent = parent;
            b.SetInheritedContext(BindingContext);
        }

        internal void Disown(object child)
        {
            if (!(child is BindableObject b))
                return;
            lock (owned)
                owned.Remove(b);
            if (b is Element e && e.Parent == this)
                e.Parent = null;
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; set; }
        public string ClassId { get => Get<string>(); set => Set(value); }
        public IList<Effect> Effects { get; } = new List<Effect>();
    }

    public class VisualElement : Element
    {
        ResourceDictionary resources;

        public ResourceDictionary Resources { get => resources ?? (resources = new ResourceDictionary()); set => resources = value; }
        internal ResourceDictionary ResourcesIfAny => resources;
        public Style Style { get => Get<Style>(); set { if (Set(value)) value?.ApplyTo(this); } }
        public bool IsVisible { get => Get(true); set => Set(value, true); }
        public bool IsEnabled { get => Get(true); set => Set(value, true); }
        public double Opacity { get => Get(1.0); set => Set(value, 1.0); }
        public Color BackgroundColor { get => Get<Color>(); set => Set(value); }
        public double WidthRequest { get => Get(-1.0); set => Set(value, -1.0); }
        public double HeightRequest { get => Get(-1.0); set => Set(value, -1.0); }
        /// <summary>
        /// Width and Height stay 0 in this stub because nothing lays elements out; in Xamarin.Forms
        /// they are -1 until the first layout.
        /// </summary>
        public double Width { get; private set; }
        public double Height { get; private set; }
        public INavigation Navigation => NavigationCore;

#pragma warning disable CS0067
        /// <summary>
        /// Never raised here; Xamarin.Forms raises it after a layout changes the size.
        /// </summary>
        public event EventHandler SizeChanged;
#pragma warning restore CS0067

        internal virtual INavigation NavigationCore
        {
            get
            {
                for (var e = Parent; e != null; e = e.Parent)
                    if (e is Page page)
                        return page.Navigation;
                return null;
            }
        }

        /// <summary>
        /// Does nothing in this stub; Xamarin.Forms asks the platform to drop focus.
        /// </summary>
        public void Unfocus()
        {
        }
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new OwnedList<IGestureRecognizer>(this);
        }

        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value, LayoutOptions.Fill); }
        public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value, LayoutOptions.Fill); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    // A list whose items become children of its owner (parent and binding context).
    internal sealed class OwnedList<T> : Collection<T>
    {
        readonly BindableObject owner;

        public OwnedList(BindableObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, T item)
        {
            owner.Disown(this[index]);
            base.SetItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            owner.Disown(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                owner.Disown(item);
            base.ClearItems();
        }
    }

    // The x:Name table of one XAML load (a template instance has its own, with the page's as parent).
    internal sealed class NameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly NameScope parent;

        public NameScope(NameScope parent = null)
        {
            this.parent = parent;
        }

        public void Register(string name, object value) => names[name] = value;

        public bool TryFind(string name, out object value)
        {
            if (names.TryGetValue(name, out value))
                return true;
            return parent != null && parent.TryFind(name, out value);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e.NameScope != null)
                    return e.NameScope.TryFind(name, out var value) ? (T)value : default;
            return default;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Effect
    {
        internal Effect()
        {
        }
    }

    public class RoutingEffect : Effect
    {
        /// <summary>
        /// The effect id is ignored, so no platform effect is ever resolved, unlike Xamarin.Forms.
        /// </summary>
        protected RoutingEffect(string effectId)
        {
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        internal static string ImplicitKey(Type type) => type.FullName;
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void ApplyTo(BindableObject target)
        {
            BasedOn?.ApplyTo(target);
            foreach (var setter in Setters)
                XamlLoader.ApplySetter(target, setter.Property, setter.Value);
        }
    }

    public sealed class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    internal interface IOnPlatform
    {
        bool TryGetValue(string platform, out object value);
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T> : IOnPlatform
    {
        public IList<On> Platforms { get; } = new List<On>();

        bool IOnPlatform.TryGetValue(string platform, out object value)
        {
            var on = Platforms.FirstOrDefault(p => p.Platform != null && p.Platform.Contains(platform));
            value = on == null ? null : Converters.To(on.Value, typeof(T));
            return on != null;
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;

        public Command(Action<object> execute)
        {
            this.execute = execute;
        }

#pragma warning disable CS0067
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }

    // Hands each message to the callbacks subscribed to it for that sender type: the platform
    // head's side (the Android head turns the screen on "FullSensor" / "ToPortrait").
    public static class MessagingCenter
    {
        static readonly List<(string Message, Type Sender, Action<object> Callback)> subscriptions = new List<(string, Type, Action<object>)>();

        /// <summary>
        /// The subscriber argument is ignored and subscriptions are never removed; Xamarin.Forms
        /// keys them by subscriber and drops them on Unsubscribe.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
        {
            lock (subscriptions)
                subscriptions.Add((message, typeof(TSender), sender => callback((TSender)sender)));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            List<Action<object>> callbacks;
            lock (subscriptions)
                callbacks = subscriptions.Where(s => s.Message == message && s.Sender.IsAssignableFrom(typeof(TSender))).Select(s => s.Callback).ToList();
            callbacks.ForEach(c => c(sender));
        }
    }

    public static class Device
    {
        public const string Android = "Android";

        /// <summary>
        /// Always "Android" in this stub; Xamarin.Forms reports the platform it runs on.
        /// </summary>
        public static string RuntimePlatform => Android;

        /// <summary>
        /// With no active loop the action runs at once on the calling thread; Xamarin.Forms always
        /// queues it to the main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var loop = MainLoop.Active;
            if (loop == null)
                action();
            else
                loop.Post(action);
        }

        /// <summary>
        /// With no active loop the timer is silently dropped; Xamarin.Forms always schedules it.
        /// </summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            MainLoop.Active?.AddTimer(interval, callback);
        }

        public static void OpenUri(Uri uri)
        {
            Overlays.OpenBrowser(uri.OriginalString);
        }
    }

    public static class Forms
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    // Attached UseSafeArea, written in XAML as ios:Page.UseSafeArea="true".
    public static class Page
    {
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue("Page.UseSafeArea", value, false);
    }
}
