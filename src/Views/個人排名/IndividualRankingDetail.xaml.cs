using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace GARLALIO.Views.個人排名
{
    public partial class IndividualRankingDetail : Rg.Plugins.Popup.Pages.PopupPage
    {
        public IndividualRankingDetail(String namelabel, String teamlabel, String countrylabel, String schoollabel)
        {
            InitializeComponent();
            Label1.Text = namelabel;
            Label2.Text = teamlabel;
            Label3.Text = countrylabel;
            Label4.Text = schoollabel;
        }


        private async void CloseAccountDetail_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation);
        }
    }
}
