// Stand-in for Xamarin.Forms (item views): DataTemplate, cells, ListView, CollectionView,
// CarouselView and items layouts. Each makes one view per item from its template, with the item
// as binding context, and follows ItemsSource replacement and collection changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        public object CreateContent() => loadTemplate();
    }

    public class Cell : Element
    {
        public event EventHandler Tapped;

        internal bool HasTappedHandlers => Tapped != null;

        internal void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        public View View { get => Get<View>(); set => SetChild(value); }
    }

    public class ListView : View
    {
        INotifyCollectionChanged observed;
        internal readonly List<Cell> Cells = new List<Cell>();
        internal View FooterView;

        public IEnumerable ItemsSource { get => Get<IEnumerable>(); set => Set(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public object Header { get => Get<object>(); set => SetChild(value); }
        public object Footer { get => Get<object>(); set => SetChild(value); }
        public DataTemplate FooterTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public ListViewSelectionMode SelectionMode { get => Get(ListViewSelectionMode.Single); set => Set(value, ListViewSelectionMode.Single); }
        public bool HasUnevenRows { get => Get<bool>(); set => Set(value); }
        public int RowHeight { get => Get(-1); set => Set(value, -1); }
        public SeparatorVisibility SeparatorVisibility { get => Get<SeparatorVisibility>(); set => Set(value); }
        public Color SeparatorColor { get => Get<Color>(); set => Set(value); }
        public ListViewCachingStrategy CachingStrategy { get => Get<ListViewCachingStrategy>(); set => Set(value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => Get<ScrollBarVisibility>(); set => Set(value); }

        public object SelectedItem
        {
            get => Get<object>();
            set
            {
                if (Set(value))
                    ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// Empty here, so nothing scrolls; the Xamarin.Forms ListView scrolls the item into view at
        /// the given position.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
        }

        List<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        // A row can be tapped when something listens for it.
        internal bool IsRowTappable(Cell cell) =>
            cell.HasTappedHandlers || ItemTapped != null || (ItemSelected != null && SelectionMode != ListViewSelectionMode.None);

        internal void TapRow(Cell cell)
        {
            var item = cell.BindingContext;
            cell.SendTapped();
            if (SelectionMode != ListViewSelectionMode.None)
                SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs());
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(ItemsSource) || propertyName == nameof(ItemTemplate))
                MakeCells();
            if (propertyName == nameof(Footer) || propertyName == nameof(FooterTemplate))
                MakeFooter();
        }

        void MakeCells()
        {
            ItemsWatch.Watch(ref observed, ItemsSource, OnCollectionChanged);
            foreach (var cell in Cells)
                Disown(cell);
            Cells.Clear();
            foreach (var item in Items)
            {
                var content = ItemTemplate?.CreateContent() ?? new Label { Text = item?.ToString() };
                var cell = content as Cell ?? new ViewCell { View = (View)content };
                cell.BindingContext = item;
                Cells.Add(cell);
                Adopt(cell);
            }
        }

        /// <summary>
        /// Any collection change rebuilds every cell, so earlier cells are disowned and made again;
        /// the Xamarin.Forms ListView updates only the changed rows.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeCells();

        void MakeFooter()
        {
            Disown(FooterView);
            FooterView = null;
            if (Footer == null || Footer is View || FooterTemplate == null)
                return;
            FooterView = FooterTemplate.CreateContent() as View;
            if (FooterView == null)
                return;
            FooterView.BindingContext = Footer;
            Adopt(FooterView);
        }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    /// <summary>
    /// Empty in this stub; in Xamarin.Forms it carries the tapped Item and its Group.
    /// </summary>
    public class ItemTappedEventArgs : EventArgs
    {
    }

    public class ItemsView : View
    {
        INotifyCollectionChanged observed;
        internal readonly List<View> ItemViews = new List<View>();

        public IEnumerable ItemsSource { get => Get<IEnumerable>(); set => Set(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set => Set(value); }

        /// <summary>
        /// Both ScrollTo overloads are empty here; in Xamarin.Forms they scroll the items view to
        /// the given index or item.
        /// </summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(ItemsSource) || propertyName == nameof(ItemTemplate))
                MakeItemViews();
        }

        void MakeItemViews()
        {
            ItemsWatch.Watch(ref observed, ItemsSource, OnCollectionChanged);
            foreach (var view in ItemViews)
                Disown(view);
            ItemViews.Clear();
            foreach (var item in ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                ItemViews.Add(view);
                Adopt(view);
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeItemViews();
    }

    /// <summary>
    /// Only ItemsLayout is added here; the Xamarin.Forms CollectionView also has selection
    /// (SelectionMode, SelectedItem, SelectionChanged) and EmptyView.
    /// </summary>
    public class CollectionView : ItemsView
    {
        public ItemsLayout ItemsLayout { get => Get<ItemsLayout>(); set => Set(value); }
    }

    public class CarouselView : ItemsView
    {
        public ItemsLayout ItemsLayout { get => Get<ItemsLayout>(); set => Set(value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => Get<ScrollBarVisibility>(); set => Set(value); }
    }

    public class ItemsLayout
    {
        /// <summary>
        /// The orientation is dropped in this stub; the Xamarin.Forms ItemsLayout keeps it in its
        /// Orientation property.
        /// </summary>
        public ItemsLayout(ItemsLayoutOrientation orientation)
        {
        }

        public SnapPointsAlignment SnapPointsAlignment { get; set; }
        public SnapPointsType SnapPointsType { get; set; }
    }

    public class ListItemsLayout : ItemsLayout
    {
        public ListItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }
    }

    public class GridItemsLayout : ItemsLayout
    {
        public GridItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }
    }
}
