/*
 * The page collects the event name into a CreateEventViewModel resolved from ServiceContainer and
 * bound as the page's context. Its header reads "Update an Event" when App.CurrentActivePageName
 * is Profile, and "Create an Event" otherwise. Next checks connectivity and that a name is
 * present. It then either closes this modal (edit mode) or pushes group selection, while _tapCount
 * blocks repeat taps until that work finishes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace ValleRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventNamePage : BaseContentPage
    {
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Set to 1 while a Next tap is handled, and reset to 0 on every exit path so the button
        /// responds again.
        /// </summary>
        int _tapCount = 0;
        /// <summary>
        /// True only through the bool constructor; decides whether Next closes the page or moves
        /// on.
        /// </summary>
        readonly bool IsEditPage;
        public EventNamePage()
        {
            InitializeComponent();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            this.BindingContext = createEventViewModel;
            SetHeaders();
        }

        private void SetHeaders()
        {
            if (App.CurrentActivePageName == ActivePage.Profile)
            {
                lblHeader.Text = "Update an Event";
                btnCancel.IsVisible = false;
            }
            else
            {
                lblHeader.Text = "Create an Event";
                btnCancel.IsVisible = true;
            }
        }

        public EventNamePage(bool IsEdit)
        {
            InitializeComponent();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            this.BindingContext = createEventViewModel;
            this.IsEditPage = IsEdit;
            btnConfirm.Text = "Set";
            // Cancel becomes invisible and ignores taps but keeps its place in the layout;
            // SetHeaders below still sets its IsVisible.
            btnCancel.TextColor = Color.Transparent;
            btnCancel.InputTransparent = true;

            SetHeaders();
        }

        void Cross_Icon_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void Cancel_Clicked(object sender, EventArgs e)
        {
            // Fields are cleared before the root page is replaced, which also discards the current
            // navigation stack.
            createEventViewModel.ClearFields();
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
        }

        async void Next_Clicked(object sender, EventArgs e)
        {
            // A second tap while the first is still awaiting is ignored.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                    return;
                }

                // Only a null or empty name is rejected; whitespace passes.
                if (!String.IsNullOrEmpty(createEventViewModel.EventName))
                {
                    if (IsEditPage)
                    {
                        await Navigation.PopModalAsync();
                        _tapCount = 0;
                    }
                    else
                    {
                        await Navigation.PushModalAsync(new SelectGroupForEventPage(false));
                        _tapCount = 0;
                    }
                }
                else
                {
                    await App.Instance.Alert("Event Name is Required", "Alert", "OK");
                    _tapCount = 0;
                }
            }
        }
    }
}
