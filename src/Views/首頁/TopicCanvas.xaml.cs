/*
 * Lists ten fixed learning-tool entries and opens the weekly course schedule when any entry is
 * tapped. The constructor binds the in-memory rows to the XAML list. The tap handler clears the
 * selection and pushes a new EnergycourseTask page, and the close handler pops this page.
 */
using System;
using System.Collections.Generic;
using GARLALIO.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARLALIO.Views.首頁
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicCanvas : ContentPage
    {
        public TopicCanvas()
        {
            // Creates ToolGrid from the XAML, so it has to come before the ItemsSource assignment
            // below.
            InitializeComponent();

            var tool = new List<Tools>()
            {
                new Tools()
                {
                    // Every entry uses this same image name, so only ToolName tells the rows
                    // apart.
                    ToolGif = "toolgrid.png",
                    ToolName = "Data Visualization Case"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "STAR System Project"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "From Mystery to Master: An Introduction to Nondestructive Testing (NDT)"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "Kids STEAM World(STEAM lab)"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "KaiBao: Accelerating the Learning of STEM through Gamefication"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "Cube Challenge"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "Energy Field Trip Kit"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "ECO-Kit"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "Wind Energy"
                },
                new Tools()
                {
                    ToolGif = "toolgrid.png",
                    ToolName = "Energy Science"
                },
            };
            ToolGrid.ItemsSource = tool;
        }

        /// <summary>
        /// Pops this page off the navigation stack, returning to whatever page pushed it.
        /// </summary>
        private async void CloseLearningTool_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Casts sender to ListView, so ToolGrid must be a ListView or this throws
        /// InvalidCastException. Clearing SelectedItem removes the row highlight, so the list looks
        /// untouched when the user comes back.
        /// </summary>
        private async void ToolGrid_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            // The tapped item in e is never read, so each row opens the same schedule, built fresh
            // on every tap.
            var taskPage = new EnergycourseTask();
            await Navigation.PushAsync(taskPage);
        }
    }
}
