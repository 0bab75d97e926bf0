using System;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Changes the signed-in user's password (opened from SettingsPage); the view model closes it on success.
    /// </summary>
    public partial class ChangePassword : BaseContentPage
    {
        public ChangePassword()
        {
            InitializeComponent();
            BindingContext = ServiceContainer.Resolve<ResetPasswordViewModel>();
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
