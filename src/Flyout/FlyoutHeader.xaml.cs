/*
 * Shows AccountService.Current in NameLabel; the assignment must follow InitializeComponent, which
 * builds NameLabel from the XAML.
 */
using GARLALIO.Views.登入頁;
using Xamarin.Forms;

namespace GARLALIO.Flyout
{
    public partial class FlyoutHeader : ContentView
    {
        public FlyoutHeader()
        {
            InitializeComponent();
            NameLabel.Text = AccountService.Current;
        }
    }
}
