using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using Backend;
using Xamarin.Forms.Platform.TextMode;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARLALIO.Tests
{
    /// <summary>
    /// A fresh start of the app, as on a phone: its own API stand-in (state from the seed), no
    /// remembered account unless asked, then the user's taps and typing on the text-mode screen.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public BackendServer Server { get; }
        public Screen Screen { get; }
        public Academy State => Server.State;
        HttpListener relay;

        static Phone()
        {
            // Each test process gets its own data folder through XDG_DATA_HOME.
            var data = Path.Combine(Path.GetTempPath(), "garlalio-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        }

        Phone(BackendServer server, Screen screen)
        {
            Server = server;
            Screen = screen;
        }

        /// <summary>Starts the app; with <paramref name="remembered"/> as the account kept from an earlier login, and pointed at <paramref name="api"/> instead of its API stand-in if given.</summary>
        public static Phone Start(string remembered = null, string api = null)
        {
            var server = BackendServer.Start();
            // Set before the app is built so the new app uses this address.
            Environment.SetEnvironmentVariable("GARLALIO_API", api ?? server.Address);
            NewProcess();
            // Reset on every start so a value left by an earlier test does not carry over.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            // After clearing, a remembered account is seeded with noticeid "0", matching what a
            // login leaves.
            Xamarin.Essentials.Preferences.Clear();
            if (remembered != null)
            {
                Xamarin.Essentials.Preferences.Set("Account", remembered);
                Xamarin.Essentials.Preferences.Set("noticeid", "0");
            }
            return new Phone(server, Screen.Start(() => new App()));
        }

        /// <summary>Starts the app and logs in through the login page.</summary>
        public static Phone LoggedIn(string username = "amy_chen", string password = "amy2024")
        {
            var phone = Start();
            phone.Login(username, password);
            // "Home*" marks the Home tab as selected, showing the login went through.
            Assert.Contains("tabs: Home*", phone.Text);
            return phone;
        }

        /// <summary>What a new process of the app would see: the static caches empty, the preferences file as it is.</summary>
        public static void NewProcess()
        {
            var app = typeof(App).Assembly;
            // Private static fields are reached by name; if a type or field is renamed, GetType or
            // GetField returns null and every start fails.
            foreach (var (type, field) in new[] { ("GARLALIO.Views.登入頁.AccountService", "current"), ("GARLALIO.Views.登入頁.FullnameService", "fullname"), ("GARLALIO.手機內存.NoticeServer", "current") })
                app.GetType(type).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public string Text => Screen.Text;

        public string Do(string command) => Screen.Do(command);

        /// <summary>Taps the first numbered line holding <paramref name="text"/>.</summary>
        public string Tap(string text, int skip = 0) => Do("tap " + Number(text, skip));

        /// <summary>
        /// Input fields show as "&lt;placeholder: …&gt;", so the lookup includes the "&lt;" and the
        /// ":".
        /// </summary>
        public string Type(string placeholder, string value) => Do($"type {Number("<" + placeholder + ":", 0)} {value}");

        public string Answer(string button) => Do("answer " + button);

        public string Login(string username, string password)
        {
            Type("USERNAME", username);
            Type("PASSWORD", password);
            return Tap("GO!");
        }

        public int Number(string text, int skip = 0)
        {
            var screen = Text;
            // Only lines starting with "[n] " are tappable; the text may appear anywhere after
            // that prefix.
            var lines = screen.Split('\n').Select(l => Regex.Match(l, @"^\[(\d+)\] (.*)")).Where(m => m.Success && m.Groups[2].Value.Contains(text)).ToList();
            // skip counts matching lines, so skip 1 picks the second match.
            Assert.True(lines.Count > skip, $"no tappable line with \"{text}\" on\n{screen}");
            return int.Parse(lines[skip].Groups[1].Value);
        }

        /// <summary>What the API stand-in answers to a GET of <paramref name="path"/>.</summary>
        public string Api(string path)
        {
            using (var response = new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, Server.Address + path)))
                return new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
        }

        public T OnMain<T>(Func<T> f) => Screen.OnMain(f);

        /// <summary>
        /// Overwrites the app's static API address, so later calls go elsewhere without a restart.
        /// </summary>
        static void PointAppAt(string address) => typeof(App).Assembly.GetType("GARLALIO.webApi").GetField("Address").SetValue(null, address);

        /// <summary>From now on every API call fails with an error status; with false, the API works again.</summary>
        public void FailApi(bool failing = true) => PointAppAt(failing ? Server.Address + "/down" : Server.Address);

        /// <summary>
        /// Points the app at a relay to the API stand-in, as a slow network would be: before passing a request on,
        /// it waits up to two seconds for the app's main thread to run what is posted to it. Returns the requests
        /// that found the main thread held (waiting for that very request).
        /// </summary>
        public List<string> WatchMainThread()
        {
            // Port 0 makes the OS pick a free port, which is released so HttpListener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var address = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}";
            free.Stop();
            relay = new HttpListener();
            relay.Prefixes.Add(address + "/");
            relay.Start();
            var held = new List<string>();
            Task.Run(async () =>
            {
                using (var client = new HttpClient())
                    while (relay.IsListening)
                    {
                        var context = await relay.GetContextAsync();
                        // A no-op is posted to the main thread; if it hasn't run within 2000 ms,
                        // the thread is held.
                        if (!Task.Run(() => Screen.OnMain(() => 0)).Wait(2000))
                            lock (held)
                                held.Add(context.Request.Url.AbsolutePath);
                        // RawUrl keeps both the path and the query string.
                        using (var answer = await client.GetAsync(Server.Address + context.Request.RawUrl))
                        {
                            context.Response.StatusCode = (int)answer.StatusCode;
                            context.Response.ContentType = "application/json";
                            await context.Response.OutputStream.WriteAsync(await answer.Content.ReadAsByteArrayAsync());
                            context.Response.Close();
                        }
                    }
            });
            PointAppAt(address);
            return held;
        }

        /// <summary>Waits for what the app sends in the background (not tracked by the screen) to reach the server.</summary>
        public static void Until(Func<bool> condition)
        {
            // This polls up to 100 × 50 ms, about 5 s, before the final assert reports the
            // failure.
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Errors are copied before disposal and asserted last, so cleanup runs even when they
            // fail the test.
            var errors = Screen.Errors.ToList();
            Screen.Dispose();
            relay?.Close();
            Server.Dispose();
            Assert.Empty(errors);
        }
    }
}
