/*
 * Shows one ranked person's name, team, country and school in a popup, filled from the constructor
 * arguments and dismissed by the close handler.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;

namespace GARLALIO.Views.個人排名
{
    public partial class IndividualRankingDetail : Rg.Plugins.Popup.Pages.PopupPage
    {
        public IndividualRankingDetail(String namelabel, String teamlabel, String countrylabel, String schoollabel)
        {
            // Must run before the labels are set, because it creates the named label fields from
            // the XAML.
            InitializeComponent();
            NameLabel.Text = namelabel;
            TeamLabel.Text = teamlabel;
            CountryLabel.Text = countrylabel;
            SchoolLabel.Text = schoollabel;
        }


        private async void CloseAccountDetail_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup off the popup stack.
            await Navigation.PopPopupAsync();
        }
    }
}
