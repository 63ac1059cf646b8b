/*
 * Sets up the signed-in shell: building it hides the loading dialog, one menu action opens a web
 * page in the system browser, and logout reports to the server when online, then resets a timer
 * and the account and shows the login page.
 */
using Acr.UserDialogs;
using GARLALIO.Views.登入頁;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARLALIO
{
    public partial class AppShell : Xamarin.Forms.Shell
    {

        /// <summary>
        /// Read once when the shell is built, so the logout request uses this captured name.
        /// </summary>
        public string username = AccountService.Current;
        public AppShell()
        {
            InitializeComponent();
            // Hiding the dialog is queued on the main thread because it touches the UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.Instance.HideLoading();
            });
        }

        async void Web_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync("http://portal.example/#signandaffiliate", BrowserLaunchMode.SystemPreferred);
        }

        async void Logout_Clicked(object sender, EventArgs e)
        {
            if (NetWorkService.HasNetwork)
            {
                // Every exception is swallowed, so a failed or cancelled request never blocks the
                // local logout below.
                try
                {
                //呼叫api更新logout時間
                using var client = new System.Net.Http.HttpClient();
                var response = await client.GetAsync(webApi.Address+$"/api/LoginTime?username={username}" + $"&type={2}");
                response.EnsureSuccessStatusCode();
                }
                catch (System.Net.Http.HttpRequestException httpRequestException)
                {
                }
                catch (TaskCanceledException taskCanceledException)
                {
                }
                catch (Exception exception)
                {
                }
            }
            // These steps run whether or not the network call happened or succeeded.
            計時器.Timer2.Init(false);
            new AccountService().Logout();
            Application.Current.MainPage = new LoginPage();
        }
    }
}
