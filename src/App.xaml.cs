/*
 * Chooses the app's first page: after loading the XAML it points webApi at GARLALIO_API when that
 * variable is non-empty, then shows AppShell with Timer2 started for a logged-in account, else
 * LoginPage.
 */
using System;
using GARLALIO.Views.登入頁;
using Xamarin.Forms;

namespace GARLALIO
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            //GARLALIO_API 指向這台機器上的 API
            var api = Environment.GetEnvironmentVariable("GARLALIO_API");
            if (!string.IsNullOrEmpty(api))
            {
                webApi.Address = api;
            }
            if (AccountService.IsLogin)
            {
                計時器.Timer2.Init(true);
                計時器.Timer2.Start();
                MainPage = new AppShell();
            }
            else
            {
                MainPage = new LoginPage();
            }
        }
    }
}
