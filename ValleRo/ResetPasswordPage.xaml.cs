using System;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Sets a new password after the emailed code was verified (AuthenticationViewModel.VerifyUser).
    /// </summary>
    public partial class ResetPasswordPage : BaseContentPage
    {
        public ResetPasswordPage(int userId)
        {
            InitializeComponent();
            var resetPasswordViewModel = ServiceContainer.Resolve<ResetPasswordViewModel>();
            // Sent as "user" with the new password (ResetPasswordViewModel.GetData).
            resetPasswordViewModel.userId = userId;
            BindingContext = resetPasswordViewModel;
        }

        async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
