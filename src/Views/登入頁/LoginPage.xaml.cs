/*
 * Handles the sign-in screen: it sizes two images from the page width, offers a browser link for
 * forgotten credentials, and posts the typed username and password as JSON to the web API. The
 * API's reply string picks the outcome. A failure shows an alert. On success the page records a
 * login time, initializes AccountService, NoticeServer and Timer2 in that order, and then replaces
 * the app's main page with AppShell.
 */
using System;
using GARLALIO.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARLALIO.手機內存;
using Plugin.InputKit.Shared.Controls;
using GARLALIO.計時器;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
namespace GARLALIO.Views.登入頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Each read returns a new Thickness with 50 on the left and right and 0 on the top and
        /// bottom, so XAML bindings on this page can read it.
        /// </summary>
        public Thickness Margin
        {
            get { return new Thickness(50, 0, 50, 0); }
        }
        /// <summary>
        /// Holds the same 50/0/50/0 value as Margin, but as a field.
        /// </summary>
        public Thickness pinkmargin = new Thickness(50, 0, 50, 0);
        public LoginPage()
        {
            InitializeComponent();
            // Makes the page its own binding context so XAML bindings resolve against members of
            // this class.
            BindingContext = this;
           
        }
		protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
            base.OnPropertyChanged(propertyName);

            // Width changes on layout and rotation, so both images are resized each time. For
            // example, a width of 400 gives 280 for the first image and 112 for the second.
            if (propertyName == "Width")
			{
                this.IXVIBEXImage.WidthRequest = this.Width * 0.7;
                this.SDGsImage.WidthRequest = this.Width * 0.7 * 0.4;             
            }
        }
        async void Forget_Clicked(object sender, System.EventArgs args)
        {
            // DisplayAlert returns true only when the user taps "YES".
            var ans = await this.DisplayAlert("Alert", "Will open your browser and go to the IXVIBEX Cyber Academy", "YES", "NO");
            if (ans)
            {
                await Xamarin.Essentials.Browser.OpenAsync("http://portal.example/academy/#signandaffiliate");
            }
           
        }
        async void Login_Button_Clicked(object sender, System.EventArgs e)
        {
            // Disabling the button blocks repeated taps while the awaits below are pending. The
            // statement at the end of the method turns it back on after every branch that
            // completes.
            loginButton.IsEnabled = false;
            if (NetWorkService.HasNetwork)
            {
                // Only null and empty text are rejected, so a value made only of spaces passes
                // this check.
                if (Username.Text != null && Username.Text != "")
                {
                    if (Password.Text != null && Password.Text != "")
                    {
                        // Showing the loading overlay is sent to the main thread. The finally
                        // block below hides it on every path through the try.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UserDialogs.Instance.ShowLoading("Waiting");
                        });
                        try
                        {
                            var account = new address
                            {
                                username = Username.Text,
                                password = Password.Text
                            };
                            string jsonData = JsonConvert.SerializeObject(account);
                            using (var httpclient = new HttpClient())
                            {
                                var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
                                var responseMessage = await httpclient.PostAsync(webApi.Address + $"/api/Userinfo", content);
                                // A non-success status throws HttpRequestException, which the
                                // catch below handles, so the reply is read only after a
                                // successful response.
                                responseMessage.EnsureSuccessStatusCode();
                                var message = await responseMessage.Content.ReadAsStringAsync();
                                // The body is parsed as a JSON string. For example, the body
                                // "login" with its quotes becomes login.
                                var returnMessage = JsonConvert.DeserializeObject<string>(message);                                
                                if (returnMessage == "login")
                                {
                                    // The login time is recorded with type 1 before the session
                                    // starts. If this request fails, it throws and the page does
                                    // not change.
                                    var loginTimeRes = await httpclient.GetAsync(webApi.Address+$"/api/LoginTime?username={Uri.EscapeDataString(account.username)}&type={1}");
                                    loginTimeRes.EnsureSuccessStatusCode();
                                    // The services start in this order, and the root page is
                                    // swapped on the main thread only after Timer2 is running.
                                    AccountService.Init(account.username);
                                    NoticeServer.Init("0");
                                    Timer2.Init(true);
                                    Timer2.Start();
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new AppShell();   
                                    });
                                }
                                else if (returnMessage == "nonexist")
                                {                                  
                                    await DisplayAlert("You are Unable to Access 《IXVIBEX Cyber Academy》", "The account doesn't exist or the password is wrong."  , "OK");
                                }
                                else if (returnMessage == "unrelated")
                                {
                                   await DisplayAlert("You are Unable to Access 《IXVIBEX Cyber Academy》", "The Username or ID you enter does not exist in 《IXVIBEX Cyber Academy》!  If you does not have an account yet, please sign up to register one!", "OK");
                                }
                                else
                                {
                                    // Any reply other than the three known strings counts as
                                    // success. In that case the reply itself, not the typed
                                    // username, is passed to AccountService.Init.
                                    var loginTimeRes = await httpclient.GetAsync(webApi.Address+$"/api/LoginTime?username={Uri.EscapeDataString(account.username)}&type={1}");
                                    loginTimeRes.EnsureSuccessStatusCode();
                                    AccountService.Init(returnMessage);
                                    NoticeServer.Init("0");
                                    Timer2.Init(true);
                                    Timer2.Start();
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new AppShell();
                                    });
                                }
                            }
                        }
                        catch (HttpRequestException)
                        {
                            await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                        }
                        catch (TaskCanceledException)
                        {
                            await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                        }
                        catch (Exception)
                        {
                            await DisplayAlert("Alert", "Unable to connect to the network", "OK");
                        }
                        finally
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                UserDialogs.Instance.HideLoading();
                            });
                        }


                    }
                    else
                    {
                        await DisplayAlert("Alert", "Please enter the password.", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "Please enter the ID/Username.", "OK");
                }
            }
            else
            {
                await DisplayAlert("Alert", "Unable to connect to the network", "OK");
            }
            // Reached after every alert branch and after a successful login, so the button is
            // enabled again even after the main page has changed.
            loginButton.IsEnabled = true;
        }
    }
}
