/*
 * Shows three fixed onboarding slides in a carousel and relabels the Skip button as Done on the
 * last slide; tapping the button opens SelectInterestPage modally. The page is its own binding
 * context, and the slide list and position handler are set up once in the constructor.
 */
using System;
using System.Collections.Generic;

using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class OnBoardPage : BaseContentPage
    {
        List<OnBoardListData> listSource;
        public OnBoardPage()
        {
            InitializeComponent();
            BindingContext = this;
            BindCarouselList();
        }
        void BindCarouselList()
        {
            listSource = new List<OnBoardListData>();
            listSource.Add(new OnBoardListData()
            {
                OnBoardImgSrc = "onboardImage1.png",
                OnBoardLabel1 = "Discover & Attend Events as",
                OnBoardLabel2 = "per your interest in your City"
            });
            listSource.Add(new OnBoardListData()
            {
                OnBoardImgSrc = "onboardImage2.png",
                OnBoardLabel1 = "Find Similar Interest Groups",
                OnBoardLabel2 = "in your City"
            });
            listSource.Add(new OnBoardListData()
            {
                OnBoardImgSrc = "onboardImage3.png",
                OnBoardLabel1 = "Create Events and send",
                OnBoardLabel2 = "invitations to your groups"
            });
            crslOnBoard.ItemsSource = listSource;
            // Position is zero-based, so 2 is the third and last slide; the text is reset to
            // "Skip" on each change so moving back from the last slide restores it.
            crslOnBoard.PositionSelected += (sender, e) =>
            {
                btnSkip.Text = "Skip";
                if (crslOnBoard.Position == 2)
                {
                    btnSkip.Text = "Done";
                }
            };
        }

        void Skip_Clicked(object sender, EventArgs e)
        {
            // Navigation happens only while the button accepts input; PushModalAsync is not
            // awaited, so the handler returns at once.
            if (btnSkip.InputTransparent == false)
            {
                Navigation.PushModalAsync(new SelectInterestPage(), true);
            }
        }
    }

    public class OnBoardListData
    {
        public string OnBoardImgSrc { get; set; }
        public string OnBoardLabel1 { get; set; }
        public string OnBoardLabel2 { get; set; }
    }
}
