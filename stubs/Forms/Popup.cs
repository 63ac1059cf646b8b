// Stand-in for Rg.Plugins.Popup: PopupPage, its scale animation, the popup stack
// (PopupNavigation) and the INavigation extensions. A pushed popup gets OnAppearing, a popped one
// OnDisappearing; the page under it gets no lifecycle calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.TextMode;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        static readonly PopupStackImpl instance = new PopupStackImpl();

        public static IPopupNavigation Instance => instance;

        internal static void Reset() => instance.Stack.Clear();

        sealed class PopupStackImpl : IPopupNavigation
        {
            internal readonly List<PopupPage> Stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => Stack.ToArray();

            /// <summary>
            /// The animate flag is ignored and the task is complete at once, even when the push is
            /// posted to the main thread; Rg.Plugins.Popup waits for the animation before
            /// completing it.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                MainLoop.RunOnMain(() =>
                {
                    page.NavigationOverride = Application.Current?.ShownPage?.Navigation;
                    Stack.Add(page);
                    page.SendAppearing();
                });
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                MainLoop.RunOnMain(() =>
                {
                    if (Stack.Count == 0)
                        return;
                    var page = Stack[Stack.Count - 1];
                    Stack.RemoveAt(Stack.Count - 1);
                    page.SendDisappearing();
                });
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
