// Stand-in for the device: a text-mode screen. One main thread runs a queue (with a
// SynchronizationContext and a device clock for Device.StartTimer), the shown page is rendered as
// plain lines with numbered tappable elements, and commands (tap, type, answer, back, menu, go)
// act on it. Alerts, action sheets, the browser, the photo browser, the flyout and the loading
// indicator are drawn as overlays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.TextMode
{
    internal sealed class MainLoop : SynchronizationContext
    {
        internal static MainLoop Active;

        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DeviceTimer> timers = new List<DeviceTimer>();
        readonly Thread thread;
        internal readonly List<Exception> Errors = new List<Exception>();
        bool running = true, busy;
        int pendingOperations;
        internal int OpenPrompts;
        TimeSpan clockOffset;

        sealed class DeviceTimer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        internal bool IsMainThread => Thread.CurrentThread == thread;

        internal static bool IsMainOrNone => Active == null || Active.IsMainThread;

        DateTime Now => DateTime.UtcNow + clockOffset;

        // Runs now when on the main thread (or without a screen), else posts to it.
        internal static void RunOnMain(Action action)
        {
            if (IsMainOrNone)
                action();
            else
                Active.Post(action);
        }

        /// <summary>
        /// The base SynchronizationContext queues the callback to the thread pool; this one queues
        /// it on the main thread, so awaits that resume through this context continue there.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>
        /// The base class runs the callback on the calling thread; here it runs on the main thread,
        /// the caller blocks until it finishes, and Invoke rethrows any exception to the caller.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Invoke(() =>
        {
            d(state);
            return 0;
        });

        /// <summary>
        /// The base class ignores these two calls; here they count pending async void methods,
        /// which WaitIdle treats as unfinished work.
        /// </summary>
        public override void OperationStarted() => Interlocked.Increment(ref pendingOperations);

        public override void OperationCompleted() => Interlocked.Decrement(ref pendingOperations);

        /// <summary>
        /// The base class returns a new SynchronizationContext; returning this keeps every copy
        /// posting to the same main-thread queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        internal void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        internal T Invoke<T>(Func<T> f)
        {
            if (IsMainThread)
                return f();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = f();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        internal void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
                timers.Add(new DeviceTimer { Due = Now + interval, Interval = interval, Callback = callback });
        }

        internal void Advance(TimeSpan time)
        {
            lock (gate)
                clockOffset += time;
            Invoke(() =>
            {
                RunDueTimers();
                return 0;
            });
        }

        void RunDueTimers()
        {
            while (true)
            {
                DeviceTimer next;
                lock (gate)
                {
                    var now = Now;
                    next = timers.Where(t => t.Due <= now).OrderBy(t => t.Due).FirstOrDefault();
                    if (next == null)
                        return;
                    timers.Remove(next);
                }
                bool again = false;
                try
                {
                    again = next.Callback();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                if (again)
                {
                    lock (gate)
                    {
                        next.Due += next.Interval;
                        timers.Add(next);
                    }
                }
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (running && queue.Count == 0 && !timers.Any(t => t.Due <= Now))
                        Monitor.Wait(gate, 20);
                    if (!running)
                        return;
                    if (queue.Count > 0)
                        next = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    SetSynchronizationContext(this);
                    if (next != null)
                        next();
                    else
                        RunDueTimers();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                finally
                {
                    lock (gate)
                        busy = false;
                }
            }
        }

        internal void Report(Exception e)
        {
            Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
            lock (Errors)
                Errors.Add(e);
        }

        // Idle: nothing queued or running and no async void call pending, except those waiting on
        // an open alert or action sheet; it must stay so for 30 ms. Gives up after 15 s.
        internal void WaitIdle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            DateTime? since = null;
            while (DateTime.UtcNow < deadline)
            {
                bool idle;
                lock (gate)
                    idle = queue.Count == 0 && !busy && Volatile.Read(ref pendingOperations) <= OpenPrompts;
                if (!idle)
                    since = null;
                else if (since == null)
                    since = DateTime.UtcNow;
                else if (DateTime.UtcNow - since.Value >= TimeSpan.FromMilliseconds(30))
                    return;
                Thread.Sleep(2);
            }
        }

        internal void Stop()
        {
            lock (gate)
            {
                running = false;
                Monitor.PulseAll(gate);
            }
            if (!IsMainThread)
                thread.Join(5000);
        }
    }

    // What is drawn over the page: alerts, action sheets, browser, photo browser, loading.
    internal static class Overlays
    {
        internal sealed class Alert
        {
            public string Title, Message, Accept, Cancel;
            public TaskCompletionSource<bool> Answer;
        }

        internal sealed class Sheet
        {
            public string Title, Cancel;
            public Action CancelAction;
            public List<(string Text, Action Action)> Options = new List<(string, Action)>();
        }

        internal static readonly List<Alert> Alerts = new List<Alert>();
        internal static readonly List<Sheet> Sheets = new List<Sheet>();
        internal static string BrowserUrl, PhotoUrl, Loading;

        internal static void Reset()
        {
            Alerts.Clear();
            Sheets.Clear();
            BrowserUrl = PhotoUrl = Loading = null;
        }

        internal static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel, Answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously) };
            MainLoop.RunOnMain(() =>
            {
                Alerts.Add(alert);
                if (MainLoop.Active != null)
                    MainLoop.Active.OpenPrompts++;
            });
            return alert.Answer.Task;
        }

        internal static void CloseAlert(Alert alert, bool result)
        {
            Alerts.Remove(alert);
            if (MainLoop.Active != null)
                MainLoop.Active.OpenPrompts--;
            alert.Answer.TrySetResult(result);
        }

        internal static void ShowSheet(Sheet sheet) => MainLoop.RunOnMain(() =>
        {
            Sheets.Add(sheet);
            if (MainLoop.Active != null)
                MainLoop.Active.OpenPrompts++;
        });

        internal static void CloseSheet(Sheet sheet, Action then) => MainLoop.RunOnMain(() =>
        {
            if (!Sheets.Remove(sheet))
                return;
            if (MainLoop.Active != null)
                MainLoop.Active.OpenPrompts--;
            then?.Invoke();
        });

        internal static void OpenBrowser(string url) => MainLoop.RunOnMain(() => BrowserUrl = url);

        internal static void ShowPhoto(string url) => MainLoop.RunOnMain(() => PhotoUrl = url);

        internal static void SetLoading(string title) => MainLoop.RunOnMain(() => Loading = title);
    }

    // Renders the screen and remembers what each number stands for.
    internal sealed class Renderer
    {
        internal readonly List<string> Lines = new List<string>();
        internal readonly List<Target> Targets = new List<Target>();

        internal sealed class Target
        {
            public Action Tap;
            public Entry Entry;
        }

        // A ListView row: the cell and its list.
        sealed class Row
        {
            public ListView List;
            public Cell Cell;
        }

        public string Text => string.Join("\n", Lines);

        public Renderer Render()
        {
            var app = Application.Current;
            var shell = app?.MainPage as Shell;
            if (Overlays.Loading != null)
                Lines.Add("loading: " + Overlays.Loading);
            if (Overlays.Alerts.Count > 0)
            {
                var alert = Overlays.Alerts[Overlays.Alerts.Count - 1];
                Lines.Add("== alert ==");
                AddText(alert.Title);
                AddText(alert.Message);
                Lines.Add("buttons: " + (alert.Accept == null ? alert.Cancel : alert.Accept + " / " + alert.Cancel));
            }
            else if (Overlays.Sheets.Count > 0)
            {
                var sheet = Overlays.Sheets[Overlays.Sheets.Count - 1];
                Lines.Add("== action sheet ==");
                AddText(sheet.Title);
                foreach (var option in sheet.Options)
                    Lines.Add("- " + option.Text);
                if (sheet.Cancel != null)
                    Lines.Add("cancel: " + sheet.Cancel);
            }
            else if (Overlays.BrowserUrl != null)
            {
                Lines.Add("== browser ==");
                Lines.Add("url: " + Overlays.BrowserUrl);
            }
            else if (Overlays.PhotoUrl != null)
            {
                Lines.Add("== photo ==");
                Lines.Add("url: " + Overlays.PhotoUrl);
            }
            else if (shell != null && shell.FlyoutIsPresented)
                RenderFlyout(shell);
            else if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var popup = PopupNavigation.Instance.PopupStack.Last();
                Lines.Add($"== popup {popup.GetType().Name} ==");
                Render(popup.Content, false);
            }
            else
                RenderPage(app, shell);
            return this;
        }

        void AddText(string text)
        {
            if (!string.IsNullOrEmpty(text))
                Lines.Add(text);
        }

        void RenderPage(Application app, Shell shell)
        {
            var page = app?.ShownPage;
            if (page == null)
            {
                Lines.Add("== (no page) ==");
                return;
            }
            Lines.Add($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
            if (page is ContentPage content)
                Render(content.Content, false);
            var item = shell?.CurrentItem;
            if (shell != null && app.Modals.Count == 0 && item != null && item.Items.Count > 1 && Shell.GetTabBarIsVisible(page))
                Lines.Add("tabs: " + string.Join(" | ", item.Items.Select(s => s.Title + (s == item.CurrentItem ? "*" : ""))));
        }

        void RenderFlyout(Shell shell)
        {
            Lines.Add("== flyout ==");
            Render(shell.FlyoutHeader, false);
            foreach (var item in shell.Items)
            {
                var menu = (item as MenuShellItem)?.MenuItem;
                Lines.Add($"[{Number(new Target { Tap = () => FlyoutTap(shell, item) })}] {(menu != null ? menu.Text : item.Title)}");
            }
        }

        internal static void FlyoutTap(Shell shell, ShellItem item)
        {
            shell.FlyoutIsPresented = false;
            if (item is MenuShellItem menu)
                menu.MenuItem.SendClicked();
            else
                shell.CurrentItem = item;
        }

        int Number(Target target)
        {
            Targets.Add(target);
            return Targets.Count;
        }

        void Render(object node, bool disabled) => Walk(node, disabled, Lines.Add, RenderTappable);

        // Visits the visible tree below node: texts of plain elements go to text, a tappable
        // element (with what it holds) goes to tappable instead.
        void Walk(object node, bool disabled, Action<string> text, Action<object, Target, bool> tappable)
        {
            if (node == null || node is VisualElement hidden && !hidden.IsVisible)
                return;
            if (IsTappable(node, out var target))
            {
                tappable(node, target, disabled);
                return;
            }
            disabled |= node is VisualElement ve && !ve.IsEnabled;
            var own = LeafText(node);
            if (own != null)
                text(own);
            foreach (var child in Children(node))
                Walk(child, disabled, text, tappable);
        }

        // One line for the tappable element with the texts of what it holds; the tappable
        // elements inside follow on their own lines.
        void RenderTappable(object node, Target target, bool disabled)
        {
            disabled |= node is VisualElement ve && !ve.IsEnabled || node is Row row && !row.List.IsEnabled;
            var texts = new List<string>();
            var nested = new List<(object, bool)>();
            var own = LeafText(node);
            if (own != null)
                texts.Add(own);
            foreach (var child in Children(node))
                Walk(child, disabled, texts.Add, (n, _, d) => nested.Add((n, d)));
            var prefix = disabled ? "[-] " : $"[{Number(target)}] ";
            Lines.Add(prefix + string.Join(" | ", texts));
            foreach (var (child, childDisabled) in nested)
                Render(child, childDisabled);
        }

        static bool IsTappable(object node, out Target target)
        {
            target = null;
            switch (node)
            {
                case Button button:
                    target = new Target { Tap = button.SendClicked };
                    break;
                case CheckBox check:
                    target = new Target { Tap = () => check.IsChecked = !check.IsChecked };
                    break;
                case Entry entry:
                    target = new Target { Entry = entry };
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.IsActive):
                    target = new Target { Tap = () => { foreach (var g in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(view); } };
                    break;
                case Row row when row.List.IsRowTappable(row.Cell):
                    target = new Target { Tap = () => row.List.TapRow(row.Cell) };
                    break;
            }
            return target != null;
        }

        static string LeafText(object node)
        {
            switch (node)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(text) ? null : text;
                case Button button:
                    return "(" + button.Text + ")";
                case Entry entry:
                    var value = entry.Text ?? "";
                    return "<" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', value.Length) : value) + ">";
                case CheckBox check:
                    return check.IsChecked ? "[x]" : "[ ]";
                case Image image:
                    var source = image.Source?.Describe();
                    return source == null ? null : "img:" + source;
                case Microcharts.Forms.ChartView chart:
                    return chart.Chart == null ? null : "chart: " + string.Join(", ", chart.Chart.Entries?.Select(e => e.Label + "=" + e.ValueLabel) ?? Enumerable.Empty<string>());
                case Octane.Xamarin.Forms.VideoPlayer.VideoPlayer video:
                    return video.Source == null ? null : "video: " + video.Source;
            }
            return null;
        }

        static IEnumerable<object> Children(object node)
        {
            switch (node)
            {
                case Layout layout:
                    return layout.LogicalViews;
                case ListView list:
                    var rows = list.Cells.Select(c => (object)new Row { List = list, Cell = c });
                    return new[] { list.Header as View }.Concat(rows).Concat(new[] { list.Footer as View ?? list.FooterView }).Where(v => v != null);
                case ItemsView items:
                    return items.ItemViews;
                case Row row:
                    return new object[] { (row.Cell as ViewCell)?.View };
            }
            return Enumerable.Empty<object>();
        }
    }

    // The commands typed on the screen; each returns null when done or "? ..." when refused.
    internal static class Commands
    {
        const string Help = "commands: tap N, type N TEXT, answer TEXT, back, menu, go TITLE, quit";

        internal static string Execute(string line, MainLoop loop)
        {
            var text = (line ?? "").Trim();
            var space = text.IndexOf(' ');
            var verb = (space < 0 ? text : text.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : text.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "tap": return Tap(rest);
                    case "type": return Type(rest);
                    case "answer": return Answer(rest);
                    case "back": return Back();
                    case "menu": return Menu();
                    case "go": return Go(rest);
                    case "quit": return null;
                    case "": return "? empty command (" + Help + ")";
                }
            }
            catch (Exception e)
            {
                loop.Report(e);
                return null;
            }
            return $"? unknown command \"{text}\" ({Help})";
        }

        static string Blocked()
        {
            if (Overlays.Alerts.Count > 0)
                return "? an alert is open: answer it (answer TEXT)";
            if (Overlays.Sheets.Count > 0)
                return "? an action sheet is open: answer TEXT or back";
            if (Overlays.BrowserUrl != null || Overlays.PhotoUrl != null)
                return "? the browser is open: back closes it";
            return null;
        }

        static Renderer.Target Find(string number, out string error)
        {
            error = Blocked();
            if (error != null)
                return null;
            var renderer = new Renderer().Render();
            if (!int.TryParse(number, out var n) || n < 1 || n > renderer.Targets.Count)
            {
                error = $"? no element [{number}] on the screen (numbers 1 to {renderer.Targets.Count})";
                return null;
            }
            return renderer.Targets[n - 1];
        }

        static string Tap(string number)
        {
            var target = Find(number, out var error);
            if (target == null)
                return error;
            if (target.Tap == null)
                return $"? [{number}] is an entry: type {number} TEXT";
            target.Tap();
            return null;
        }

        static string Type(string rest)
        {
            var space = rest.IndexOf(' ');
            var number = space < 0 ? rest : rest.Substring(0, space);
            var value = space < 0 ? "" : rest.Substring(space + 1);
            var target = Find(number, out var error);
            if (target == null)
                return error;
            if (target.Entry == null)
                return $"? [{number}] is not an entry: tap {number}";
            if (target.Entry.IsReadOnly)
                return $"? [{number}] is read-only";
            target.Entry.Text = value.Length > target.Entry.MaxLength ? value.Substring(0, target.Entry.MaxLength) : value;
            return null;
        }

        static string Answer(string text)
        {
            bool Is(string s) => s != null && string.Equals(s.Trim(), text, StringComparison.OrdinalIgnoreCase);
            if (Overlays.Alerts.Count > 0)
            {
                var alert = Overlays.Alerts[Overlays.Alerts.Count - 1];
                if (Is(alert.Accept))
                    Overlays.CloseAlert(alert, true);
                else if (Is(alert.Cancel))
                    Overlays.CloseAlert(alert, false);
                else
                    return "? answer one of: " + (alert.Accept == null ? alert.Cancel : alert.Accept + " / " + alert.Cancel);
                return null;
            }
            if (Overlays.Sheets.Count > 0)
            {
                var sheet = Overlays.Sheets[Overlays.Sheets.Count - 1];
                var option = sheet.Options.FirstOrDefault(o => Is(o.Text));
                if (option.Text != null)
                    Overlays.CloseSheet(sheet, option.Action);
                else if (Is(sheet.Cancel))
                    Overlays.CloseSheet(sheet, sheet.CancelAction);
                else
                    return "? answer one of: " + string.Join(" / ", sheet.Options.Select(o => o.Text).Concat(new[] { sheet.Cancel }).Where(t => t != null));
                return null;
            }
            return "? there is no alert or action sheet to answer";
        }

        static string Back()
        {
            var app = Application.Current;
            var shell = app?.MainPage as Shell;
            if (Overlays.Alerts.Count > 0)
                return "? an alert is open: answer it (answer TEXT)";
            if (Overlays.Sheets.Count > 0)
            {
                var sheet = Overlays.Sheets[Overlays.Sheets.Count - 1];
                Overlays.CloseSheet(sheet, sheet.CancelAction);
            }
            else if (Overlays.BrowserUrl != null)
                Overlays.BrowserUrl = null;
            else if (Overlays.PhotoUrl != null)
                Overlays.PhotoUrl = null;
            else if (shell != null && shell.FlyoutIsPresented)
                shell.FlyoutIsPresented = false;
            else if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else if (app != null && app.Modals.Count > 0)
                app.PopModal();
            else
            {
                var navigation = app?.ShownPage?.Navigation;
                if (navigation == null || navigation.NavigationStack.Count < 2)
                    return "? nothing to go back to";
                navigation.PopAsync();
            }
            return null;
        }

        static string Menu()
        {
            var shell = Shell.Current;
            if (shell == null)
                return "? this app shows no flyout menu here";
            var blocked = Blocked();
            if (blocked != null)
                return blocked;
            shell.FlyoutIsPresented = true;
            return null;
        }

        // A flyout item, a tab or a menu item, by title.
        static string Go(string title)
        {
            var shell = Shell.Current;
            if (shell == null)
                return "? this app shows no flyout menu here";
            var blocked = Blocked();
            if (blocked != null)
                return blocked;
            bool Is(string s) => string.Equals(s?.Trim(), title, StringComparison.OrdinalIgnoreCase);
            var item = shell.Items.FirstOrDefault(i => !(i is MenuShellItem) && Is(i.Title));
            if (item != null)
            {
                // "Home" names both the flyout item and its first tab: show that tab.
                var tab = item.Items.FirstOrDefault(s => Is(s.Title));
                if (tab != null)
                    item.CurrentItem = tab;
                Renderer.FlyoutTap(shell, item);
                return null;
            }
            foreach (var owner in shell.Items.Where(i => !(i is MenuShellItem)))
            {
                var section = owner.Items.FirstOrDefault(s => Is(s.Title));
                if (section != null)
                {
                    shell.FlyoutIsPresented = false;
                    owner.CurrentItem = section;
                    shell.CurrentItem = owner;
                    return null;
                }
            }
            var menu = shell.Items.OfType<MenuShellItem>().FirstOrDefault(m => Is(m.MenuItem.Text));
            if (menu != null)
            {
                Renderer.FlyoutTap(shell, menu);
                return null;
            }
            var titles = shell.Items.SelectMany(i => i is MenuShellItem m ? new[] { m.MenuItem.Text } : new[] { i.Title }.Concat(i.Items.Count > 1 ? i.Items.Select(s => s.Title) : new string[0]));
            return $"? no flyout item, tab or menu item \"{title}\" (try: {string.Join(", ", titles.Distinct())})";
        }
    }

    public sealed class Screen : IDisposable
    {
        readonly MainLoop loop;

        Screen(MainLoop loop)
        {
            this.loop = loop;
        }

        // Starts the main thread, creates the app on it and waits until it is idle.
        public static Screen Start(Func<Application> createApp)
        {
            Overlays.Reset();
            PopupNavigation.Reset();
            var loop = new MainLoop();
            MainLoop.Active = loop;
            var screen = new Screen(loop);
            try
            {
                loop.Invoke(() =>
                {
                    createApp();
                    return 0;
                });
            }
            catch
            {
                screen.Dispose();
                throw;
            }
            loop.WaitIdle();
            return screen;
        }

        public string Text
        {
            get
            {
                if (!loop.IsMainThread)
                    loop.WaitIdle();
                return loop.Invoke(() => new Renderer().Render().Text);
            }
        }

        public string Do(string command)
        {
            var refused = loop.Invoke(() => Commands.Execute(command, loop));
            loop.WaitIdle();
            return refused == null ? Text : refused + "\n" + Text;
        }

        public void Elapse(TimeSpan time)
        {
            loop.Advance(time);
            loop.WaitIdle();
        }

        public T OnMain<T>(Func<T> f) => loop.Invoke(f);

        public IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (loop.Errors)
                    return loop.Errors.ToList();
            }
        }

        public void Dispose()
        {
            loop.Stop();
            if (MainLoop.Active == loop)
                MainLoop.Active = null;
        }

        // Interactive: prints the screen, then reads one command per line until "quit" or the end.
        public static void Run(Func<Application> createApp, TextReader input, TextWriter output)
        {
            using (var screen = Start(createApp))
            {
                output.WriteLine(screen.Text);
                while (true)
                {
                    output.Write("> ");
                    output.Flush();
                    var line = input.ReadLine();
                    if (line == null || line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                        break;
                    output.WriteLine(screen.Do(line));
                }
            }
        }
    }
}
