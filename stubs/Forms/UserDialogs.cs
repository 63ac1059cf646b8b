// Stand-in for Acr.UserDialogs: the loading indicator and action sheets, drawn on the text screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Platform.TextMode;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new TextDialogs();

        sealed class TextDialogs : IUserDialogs
        {
            public void ShowLoading(string title = null) => Overlays.SetLoading(title ?? "");

            public void HideLoading() => Overlays.SetLoading(null);

            // Choosing an option runs its action; the returned object closes the sheet.
            public IDisposable ActionSheet(ActionSheetConfig config)
            {
                var sheet = new Overlays.Sheet
                {
                    Title = config.Title,
                    Cancel = config.Cancel?.Text,
                    CancelAction = config.Cancel?.Action,
                    Options = config.Options.Select(o => (o.Text, o.Action)).ToList(),
                };
                Overlays.ShowSheet(sheet);
                return new Closer(() => Overlays.CloseSheet(sheet, null));
            }
        }

        sealed class Closer : IDisposable
        {
            readonly Action close;

            public Closer(Action close)
            {
                this.close = close;
            }

            public void Dispose() => close();
        }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetCancel(string text = null)
        {
            Cancel = new ActionSheetOption(text ?? "Cancel");
            return this;
        }

        /// <summary>
        /// The icon argument is ignored in this stub, unlike Acr.UserDialogs, which keeps it with
        /// the option and shows it beside the option's text.
        /// </summary>
        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action));
            return this;
        }
    }
}
