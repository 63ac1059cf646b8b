// Stand-in for Xamarin.Forms (pages and navigation): Page, ContentPage, NavigationPage, INavigation
// with navigation and modal stacks, Application with MainPage and the appearing/disappearing
// lifecycle of the page that is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.TextMode;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    // One navigation stack: a root page (made lazily) plus the pages pushed on it.
    internal sealed class NavigationImpl : INavigation
    {
        readonly Func<Page> root;
        readonly List<Page> pushed = new List<Page>();

        public NavigationImpl(Func<Page> root)
        {
            this.root = root;
        }

        internal Page Top => pushed.Count > 0 ? pushed[pushed.Count - 1] : root();

        public IReadOnlyList<Page> NavigationStack => new[] { root() }.Where(p => p != null).Concat(pushed).ToList();

        /// <summary>
        /// The returned task is already complete and no animation runs, whereas Xamarin.Forms
        /// animates the push by default and completes the task after it.
        /// </summary>
        public Task PushAsync(Page page)
        {
            page.NavigationOverride = this;
            pushed.Add(page);
            Application.Current?.UpdateShown();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (pushed.Count == 0)
                return Task.FromResult<Page>(null);
            var page = pushed[pushed.Count - 1];
            pushed.RemoveAt(pushed.Count - 1);
            Application.Current?.UpdateShown();
            return Task.FromResult(page);
        }

        public Task PushModalAsync(Page page) => Application.Current.PushModal(page);

        public Task<Page> PopModalAsync() => Application.Current.PopModal();
    }

    public class Page : VisualElement
    {
        NavigationImpl own;
        internal INavigation NavigationOverride;

        public string Title { get => Get<string>(); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }

        internal NavigationImpl OwnNavigation => own ?? (own = new NavigationImpl(() => this));

        internal override INavigation NavigationCore => NavigationOverride ?? OwnNavigation;

        // The page the user sees when this one is the top of a container.
        internal virtual Page VisiblePage => own?.Top ?? this;

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        protected virtual void OnSizeAllocated(double width, double height)
        {
        }

        internal void SendAppearing() => OnAppearing();

        internal void SendDisappearing() => OnDisappearing();

        /// <summary>
        /// No native dialog appears as in Xamarin.Forms: the alert joins the overlays, and its task
        /// stays pending until the answer command picks a button.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => Overlays.ShowAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Overlays.ShowAlert(title, message, accept, cancel);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public View Content { get => Get<View>(); set => SetChild(value); }
    }

    public class NavigationPage : Page
    {
        public Color BarBackgroundColor { get => Get<Color>(); set => Set(value); }
        public Color BarTextColor { get => Get<Color>(); set => Set(value); }
    }

    public class Application : Element
    {
        Page mainPage, shown;
        ResourceDictionary resources;
        internal readonly List<Page> Modals = new List<Page>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get => resources ?? (resources = new ResourceDictionary()); set => resources = value; }
        internal ResourceDictionary ResourcesIfAny => resources;

        public Page MainPage
        {
            get => mainPage;
            set
            {
                Disown(mainPage);
                mainPage = value;
                Adopt(value);
                UpdateShown();
            }
        }

        // The page on screen, popups aside: the top modal page, else what MainPage shows.
        internal Page ShownPage => Modals.Count > 0 ? Modals[Modals.Count - 1].VisiblePage : mainPage?.VisiblePage;

        // Sends OnDisappearing / OnAppearing when the shown page changed.
        internal void UpdateShown()
        {
            if (!MainLoop.IsMainOrNone)
            {
                MainLoop.Active.Post(UpdateShown);
                return;
            }
            if (Current != this)
                return;
            var now = ShownPage;
            if (now == shown)
                return;
            var old = shown;
            shown = now;
            old?.SendDisappearing();
            now?.SendAppearing();
        }

        internal Task PushModal(Page page)
        {
            Modals.Add(page);
            UpdateShown();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (Modals.Count == 0)
                return Task.FromResult<Page>(null);
            var page = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            UpdateShown();
            return Task.FromResult(page);
        }
    }
}
