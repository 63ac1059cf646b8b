// Stand-in for Xamarin.Forms (layouts): StackLayout, Grid, FlexLayout, AbsoluteLayout, ScrollView,
// ContentView, Frame and the attached BindableLayout. They hold children; nothing is measured.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        internal abstract IEnumerable<View> LogicalViews { get; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        INotifyCollectionChanged observed;

        protected Layout()
        {
            Children = new OwnedList<T>(this);
        }

        public IList<T> Children { get; }

        internal override IEnumerable<View> LogicalViews => Children;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == BindableLayout.ItemsSourceKey || propertyName == BindableLayout.ItemTemplateKey)
                MakeItemViews();
        }

        // BindableLayout: the layout's children are one view per item, made from the template.
        void MakeItemViews()
        {
            var source = BindableLayout.GetItemsSource(this);
            var template = BindableLayout.GetItemTemplate(this);
            ItemsWatch.Watch(ref observed, source, OnCollectionChanged);
            Children.Clear();
            if (source == null)
                return;
            foreach (var item in source.Cast<object>().ToList())
            {
                var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                Children.Add((T)view);
            }
        }

        /// <summary>
        /// Any collection change rebuilds every child from the template, so earlier item views are
        /// dropped; BindableLayout in Xamarin.Forms updates only the changed items.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeItemViews();
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get => Get<StackOrientation>(); set => Set(value); }
        public double Spacing { get => Get(6.0); set => Set(value, 6.0); }
    }

    /// <summary>
    /// Only SetRow, SetColumn and SetRowSpan exist here; the Xamarin.Forms Grid also has
    /// SetColumnSpan, matching Get methods, and Children.Add overloads that take a row and column.
    /// </summary>
    public class Grid : Layout<View>
    {
        public Grid()
        {
            RowDefinitions = new OwnedList<RowDefinition>(this);
            ColumnDefinitions = new OwnedList<ColumnDefinition>(this);
        }

        public IList<RowDefinition> RowDefinitions { get; }
        public IList<ColumnDefinition> ColumnDefinitions { get; }
        public double RowSpacing { get => Get(6.0); set => Set(value, 6.0); }
        public double ColumnSpacing { get => Get(6.0); set => Set(value, 6.0); }

        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue("Grid.Row", value, 0);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue("Grid.Column", value, 0);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue("Grid.RowSpan", value, 1);
    }

    public sealed class RowDefinition : BindableObject
    {
        public GridLength Height { get => Get(GridLength.Star); set => Set(value, GridLength.Star); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public GridLength Width { get => Get(GridLength.Star); set => Set(value, GridLength.Star); }
    }

    public class FlexLayout : Layout<View>
    {
        public FlexDirection Direction { get => Get(FlexDirection.Row); set => Set(value, FlexDirection.Row); }
        public FlexJustify JustifyContent { get => Get<FlexJustify>(); set => Set(value); }
        public FlexAlignItems AlignItems { get => Get<FlexAlignItems>(); set => Set(value); }

        public static void SetGrow(BindableObject bindable, float value) => bindable.SetValue("FlexLayout.Grow", value, 0f);
        public static void SetShrink(BindableObject bindable, float value) => bindable.SetValue("FlexLayout.Shrink", value, 1f);
    }

    /// <summary>
    /// This stub has setters only; Xamarin.Forms also has GetLayoutBounds and GetLayoutFlags.
    /// </summary>
    public class AbsoluteLayout : Layout<View>
    {
        public static void SetLayoutBounds(BindableObject bindable, Rectangle value) => bindable.SetValue("AbsoluteLayout.LayoutBounds", value, default);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags value) => bindable.SetValue("AbsoluteLayout.LayoutFlags", value, AbsoluteLayoutFlags.None);
    }

    /// <summary>
    /// This stub cannot scroll: it has no ScrollToAsync, no Scrolled event and no scroll position,
    /// all of which the Xamarin.Forms ScrollView has.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public View Content { get => Get<View>(); set => SetChild(value); }
        public ScrollOrientation Orientation { get => Get<ScrollOrientation>(); set => Set(value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => Get<ScrollBarVisibility>(); set => Set(value); }

        internal override IEnumerable<View> LogicalViews => Content == null ? Enumerable.Empty<View>() : new[] { Content };
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public View Content { get => Get<View>(); set => SetChild(value); }

        internal override IEnumerable<View> LogicalViews => Content == null ? Enumerable.Empty<View>() : new[] { Content };
    }

    public class Frame : ContentView
    {
        public float CornerRadius { get => Get(-1f); set => Set(value, -1f); }
        public bool HasShadow { get => Get(true); set => Set(value, true); }
        public Color BorderColor { get => Get<Color>(); set => Set(value); }
        public Color OutlineColor { get => Get<Color>(); set => Set(value); }
    }

    public static class BindableLayout
    {
        internal const string ItemsSourceKey = "BindableLayout.ItemsSource";
        internal const string ItemTemplateKey = "BindableLayout.ItemTemplate";

        public static IEnumerable GetItemsSource(BindableObject bindable) => bindable.GetValue<IEnumerable>(ItemsSourceKey, null);
        public static void SetItemsSource(BindableObject bindable, IEnumerable value) => bindable.SetValue(ItemsSourceKey, value, null);
        public static DataTemplate GetItemTemplate(BindableObject bindable) => bindable.GetValue<DataTemplate>(ItemTemplateKey, null);
        public static void SetItemTemplate(BindableObject bindable, DataTemplate value) => bindable.SetValue(ItemTemplateKey, value, null);
    }

    // Follows one INotifyCollectionChanged source at a time.
    internal static class ItemsWatch
    {
        public static void Watch(ref INotifyCollectionChanged observed, IEnumerable source, NotifyCollectionChangedEventHandler handler)
        {
            if (ReferenceEquals(observed, source))
                return;
            if (observed != null)
                observed.CollectionChanged -= handler;
            observed = source as INotifyCollectionChanged;
            if (observed != null)
                observed.CollectionChanged += handler;
        }
    }
}
