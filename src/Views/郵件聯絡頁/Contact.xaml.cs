/*
 * Contact page whose only handler opens the Shell flyout menu by setting FlyoutIsPresented.
 */
using System;
using Xamarin.Forms;

namespace GARLALIO.Views.郵件聯絡頁
{
    public partial class Contact : ContentPage
    {
        public Contact()
        {
            InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = true;
        }
    }
}
