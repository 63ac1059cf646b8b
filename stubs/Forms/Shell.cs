// Stand-in for Xamarin.Forms Shell: Shell with flyout items, tabs (sections) and menu items, the
// lazily created ShellContent pages, one navigation stack per section and the attached Shell.*
// properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Items))]
    public class Shell : Page
    {
        public Shell()
        {
            Items = new OwnedList<ShellItem>(this);
        }

        public static Shell Current => Application.Current?.MainPage as Shell;

        public IList<ShellItem> Items { get; }
        public object FlyoutHeader { get => Get<object>(); set => SetChild(value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public DataTemplate MenuItemTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public bool FlyoutIsPresented { get => Get<bool>(); set => Set(value); }
        public ImageSource FlyoutBackgroundImage { get => Get<ImageSource>(); set => Set(value); }
        public Aspect FlyoutBackgroundImageAspect { get => Get<Aspect>(); set => Set(value); }
        public FlyoutBehavior FlyoutBehavior { get => Get(FlyoutBehavior.Flyout); set => Set(value, FlyoutBehavior.Flyout); }
        public FlyoutHeaderBehavior FlyoutHeaderBehavior { get => Get<FlyoutHeaderBehavior>(); set => Set(value); }

        public ShellItem CurrentItem
        {
            get => Get<ShellItem>() ?? Items.FirstOrDefault(i => !(i is MenuShellItem));
            set
            {
                if (Set(value))
                    Application.Current?.UpdateShown();
            }
        }

        internal ShellSection CurrentSection => CurrentItem?.CurrentItem;

        internal override Page VisiblePage => CurrentSection?.Navigation.Top;

        internal override INavigation NavigationCore => (INavigation)CurrentSection?.Navigation ?? base.NavigationCore;

        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue("Shell.NavBarIsVisible", value, true);
        public static bool GetTabBarIsVisible(BindableObject obj) => obj.GetValue("Shell.TabBarIsVisible", true);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue("Shell.TabBarIsVisible", value, true);
        public static void SetTabBarBackgroundColor(BindableObject obj, Color value) => obj.SetValue("Shell.TabBarBackgroundColor", value, Color.Default);
        public static void SetTabBarUnselectedColor(BindableObject obj, Color value) => obj.SetValue("Shell.TabBarUnselectedColor", value, Color.Default);
        public static void SetTabBarTitleColor(BindableObject obj, Color value) => obj.SetValue("Shell.TabBarTitleColor", value, Color.Default);
    }

    public class BaseShellItem : Element
    {
        public string Title { get => Get<string>(); set => Set(value); }
        public ImageSource Icon { get => Get<ImageSource>(); set => SetChild(value); }
        public ImageSource FlyoutIcon { get => Get<ImageSource>(); set => SetChild(value); }
    }

    // A flyout entry; its sections are the tabs.
    [ContentProperty(nameof(Items))]
    public class ShellItem : BaseShellItem
    {
        public ShellItem()
        {
            Items = new OwnedList<ShellSection>(this);
        }

        public IList<ShellSection> Items { get; }

        public ShellSection CurrentItem
        {
            get => Get<ShellSection>() ?? Items.FirstOrDefault();
            set
            {
                if (Set(value))
                    Application.Current?.UpdateShown();
            }
        }

        public static implicit operator ShellItem(ShellContent content)
        {
            var item = new ShellItem { Title = content.Title };
            item.Items.Add(content);
            return item;
        }

        public static implicit operator ShellItem(MenuItem menuItem) => new MenuShellItem(menuItem);
    }

    public class FlyoutItem : ShellItem
    {
    }

    internal sealed class MenuShellItem : ShellItem
    {
        public MenuShellItem(MenuItem menuItem)
        {
            MenuItem = menuItem;
            Title = menuItem.Text;
            Adopt(menuItem);
        }

        public MenuItem MenuItem { get; }
    }

    // One tab, with its own navigation stack whose root is its content's page.
    [ContentProperty(nameof(Items))]
    public class ShellSection : BaseShellItem
    {
        public ShellSection()
        {
            Items = new OwnedList<ShellContent>(this);
            Navigation = new NavigationImpl(() => CurrentItem?.GetOrCreatePage(this));
        }

        public IList<ShellContent> Items { get; }
        public ShellContent CurrentItem { get => Get<ShellContent>() ?? Items.FirstOrDefault(); set => Set(value); }

        internal NavigationImpl Navigation { get; }

        public static implicit operator ShellSection(ShellContent content)
        {
            var section = new ShellSection { Title = content.Title };
            section.Items.Add(content);
            return section;
        }
    }

    [ContentProperty(nameof(Content))]
    public class ShellContent : BaseShellItem
    {
        public DataTemplate ContentTemplate { get => Get<DataTemplate>(); set => Set(value); }
        public object Content { get => Get<object>(); set => SetChild(value); }

        // The page is made from ContentTemplate once, when first shown.
        internal Page GetOrCreatePage(ShellSection section)
        {
            if (Content == null && ContentTemplate != null)
            {
                var page = (Page)ContentTemplate.CreateContent();
                page.NavigationOverride = section.Navigation;
                Content = page;
            }
            return Content as Page;
        }
    }

    public class MenuItem : Element
    {
        public string Text { get => Get<string>(); set => Set(value); }
        public ImageSource IconImageSource { get => Get<ImageSource>(); set => SetChild(value); }

        public event EventHandler Clicked;

        internal void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
