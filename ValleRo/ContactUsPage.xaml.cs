using System;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Sends a message to the app's team (opened from SettingsPage); bound to the shared ProfileViewModel.
    /// </summary>
    public partial class ContactUsPage : BaseContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();
            BindingContext = ServiceContainer.Resolve<ProfileViewModel>();
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
