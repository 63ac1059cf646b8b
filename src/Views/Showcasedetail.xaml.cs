/*
 * Detail page that fills a star count and six identical sample comments, then binds to itself so
 * the page's bindings can read them; a button opens a WebPopup above the page.
 */
using GARLALIO.Models;
using GARLALIO.Popup;

using Rg.Plugins.Popup.Services;

using System;
using System.Collections.Generic;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Showcasedetail : ContentPage
    {
        public int StarNumber { get; set; }
        /// <summary>
        /// A plain List raises no change notification, so comments added after binding will not
        /// appear in the view.
        /// </summary>
        public List<Comment> Commant { get; set; }
        public Showcasedetail()
        {
            InitializeComponent();
            StarNumber = 20;
            Commant = new List<Comment> { new Comment { username = "Lin Xiao", comment = "Can we combat climate change ? Can we heal the damage brought by climate change ?", time = "6/16 16:28", number = 1, reply = 2 },
                new Comment{username="Lin Xiao",comment="Can we combat climate change ? Can we heal the damage brought by climate change ?",time="6/16 16:28",number=1,reply=2},
                new Comment{username="Lin Xiao",comment="Can we combat climate change ? Can we heal the damage brought by climate change ?",time="6/16 16:28",number=1,reply=2},
                new Comment{username="Lin Xiao",comment="Can we combat climate change ? Can we heal the damage brought by climate change ?",time="6/16 16:28",number=1,reply=2},
                new Comment{username="Lin Xiao",comment="Can we combat climate change ? Can we heal the damage brought by climate change ?",time="6/16 16:28",number=1,reply=2},
                new Comment{username="Lin Xiao",comment="Can we combat climate change ? Can we heal the damage brought by climate change ?",time="6/16 16:28",number=1,reply=2}};
            // This runs after both properties are filled, so bindings read the final values;
            // neither property notifies on change, so later assignments would not refresh the
            // view.
            BindingContext = this; // very importsnt for the interaction from front-end and back-end 


        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            var page = new WebPopup();
            // PushAsync is not awaited, so the handler returns before the animated popup finishes
            // opening.
            PopupNavigation.Instance.PushAsync(page, true);
        }
    }
}
