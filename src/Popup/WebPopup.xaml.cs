/*
 * A popup page whose close handler pops the topmost popup off the Rg.Plugins.Popup stack, animated
 * because of the true argument.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;

namespace GARLALIO.Popup
{
    public partial class WebPopup : PopupPage
    {
        public WebPopup()
        {
            InitializeComponent();
        }

        private async void CloseWebPopup_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
