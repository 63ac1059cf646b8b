/*
 * Settings page. One button opens the Shell flyout menu; another pushes a new ProfilePicture page
 * onto the modal navigation stack on every click.
 */
using System;
using Xamarin.Forms;

namespace GARLALIO.Views.設定頁
{
    public partial class Setting : ContentPage
    {
        public Setting()
        {
            InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }

        private async void ProfilePicture_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new ProfilePicture());
        }
    }
}
