/*
 * Drives a four-box one-time-code entry screen. Each box's text change moves focus forward or back
 * and rebuilds the combined code on the shared AuthenticationViewModel, and once four characters
 * are present every box loses focus. The constructor's type string picks the flow: "SignUp" sends
 * the code to NexmoManager.ValidatePin, and on status 0 either saves the mobile number through
 * ProfileViewModel (when SessionManager.UserId is positive) or calls SignUp. Any other type hands
 * the code to VerifyUser. Failed checks clear the boxes and show a message chosen by the returned
 * status.
 */
using System;
using System.Text;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ValleRo
{
    public partial class OTPPage : BaseContentPage
    {
        #region Private Declarations
        /// <summary>
        /// Compared with "SignUp" both here and in Verify_Clicked; any other value selects the
        /// reset-password command and the VerifyUser path.
        /// </summary>
        string pageType;
        /// <summary>
        /// Stays false until the first OnAppearing, so the boxes are kept that first time and
        /// cleared through EmptyEntry on every later appearance.
        /// </summary>
        bool hasAppeared;
        readonly AuthenticationViewModel authenticationViewModel;
        readonly ProfileViewModel profileViewModel;
        #endregion
        public OTPPage(string type)
        {
            InitializeComponent();
            authenticationViewModel = ServiceContainer.Resolve<AuthenticationViewModel>();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            BindingContext = authenticationViewModel;
            SetScreenDesign();
            pageType = type;
            // pageType must be assigned before this line because the command choice reads it:
            // "SignUp" wires the button to ResendClick, anything else to ResetPasswordClick.
            TermsButton.Command = pageType.Equals("SignUp") ? authenticationViewModel.ResendClick : authenticationViewModel.ResetPasswordClick;
        }
        void SetScreenDesign()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Android-only layout tweak; the negative spacing pulls the terms text and button
                // closer together.
                stackTerms.Spacing = -6;
                TermsText.FontSize = 12;
                TermsButton.FontSize = 13;
            }
            // App.OTPScreenText is read once at construction, so a later change to it is not shown
            // on an existing page.
            lblPhoneNo.Text = App.OTPScreenText;
        }

        void TxtSecond_Focused(object sender, FocusEventArgs e)
        {
            // Focusing the second box while both it and the first are empty sends focus back to
            // the first, so digits can't be typed out of order; for example, tapping box two on an
            // empty form lands in box one.
            txtSecond.Focus();
            if (string.IsNullOrEmpty(txtSecond.Text) && string.IsNullOrEmpty(txtFirst.Text))
            {
                txtFirst.Focus();
                return;
            }
        }

        void TxtThird_Focused(object sender, FocusEventArgs e)
        {
            txtThird.Focus();
            if (string.IsNullOrEmpty(txtThird.Text) && string.IsNullOrEmpty(txtSecond.Text))
            {
                txtSecond.Focus();
                return;
            }
        }

        void TxtFourth_Focused(object sender, FocusEventArgs e)
        {
            txtFourth.Focus();
            if (string.IsNullOrEmpty(txtFourth.Text) && string.IsNullOrEmpty(txtThird.Text))
            {
                txtThird.Focus();
                return;
            }
        }

        void txtFirst_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region  Move to next box on entering digit
            // Any non-empty value advances focus; clearing the first box returns before
            // UpdateOtpCode, so OtpCode keeps its previous value until another box changes.
            if (e.NewTextValue.Length > 0) { txtSecond.Focus(); }
            else { return; }
            UpdateOtpCode();
            #endregion
        }

        void txtSecond_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region  Move to next box on entering digit   
            // On delete, focus steps back only while OtpCode still holds something;
            // string.IsNullOrEmpty also treats a null OtpCode as empty.
            if (e.NewTextValue.Length > 0) { txtThird.Focus(); }
            //Back to previous box on delete digit
            else if (!string.IsNullOrEmpty(authenticationViewModel.OtpCode)) { txtFirst.Focus(); }
            else { return; }
            UpdateOtpCode();
            #endregion
        }

        void txtThird_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region  Move to next box on entering digit   
            // Same forward and back pattern as the second box, with the back step tested against
            // string.Empty.
            if (e.NewTextValue.Length > 0) { txtFourth.Focus(); }
            //Back to previous box on delete digit
            else if (authenticationViewModel.OtpCode != string.Empty) { txtSecond.Focus(); }
            else { return; }
            UpdateOtpCode();
            #endregion
        }

        /// <summary>
        /// The last box has nowhere to advance to, so only deletion is handled specially; a typed
        /// digit falls through to UpdateOtpCode, which completes the code and drops focus.
        /// </summary>
        void txtFourth_TextChanged(object sender, TextChangedEventArgs e)
        {
            #region  Move to next box on entering digit   
            //Back to previous box on delete digit
            if (e.NewTextValue.Length < 1 && authenticationViewModel.OtpCode != string.Empty)
            {
                txtThird.Focus();
                return;
            }
            UpdateOtpCode();
            #endregion
        }
        void EmptyEntry()
        {
            // Clearing a non-empty box fires its TextChanged handler, which may move focus or
            // rewrite OtpCode, so OtpCode is reset only after all four boxes and focus ends on the
            // first box.
            txtFourth.Text = string.Empty;
            txtThird.Text = string.Empty;
            txtSecond.Text = string.Empty;
            txtFirst.Text = string.Empty;
            authenticationViewModel.OtpCode = string.Empty;
            txtFirst.Focus();
        }

        void UpdateOtpCode()
        {
            // A null Text adds nothing, so "1" + "2" + null + "4" gives "124", whose length of 3
            // keeps focus; "1234" has length 4 and unfocuses every box when each box holds one
            // character.
            authenticationViewModel.OtpCode = txtFirst.Text + txtSecond.Text + txtThird.Text + txtFourth.Text;
            if (authenticationViewModel.OtpCode.Length > 3)
            {
                txtFirst.Unfocus();
                txtSecond.Unfocus();
                txtThird.Unfocus();
                txtFourth.Unfocus();
            }
        }

        async void Verify_Clicked(object sender, EventArgs e)
        {
            // Checks the boxes directly rather than OtpCode, so every box must be non-empty before
            // anything is sent.
            if (string.IsNullOrEmpty(txtFirst.Text) || string.IsNullOrEmpty(txtSecond.Text) || string.IsNullOrEmpty(txtThird.Text) || string.IsNullOrEmpty(txtFourth.Text))
            {
                await DisplayAlert("Oops!", "Please Enter OTP first", "Done");
                return;
            }
            if (pageType.Equals("SignUp"))
            {
                authenticationViewModel.IsLoading = true;
                profileViewModel.IsLoading = true;
                // The code is rebuilt from trimmed box text, and request_id ties it to the earlier
                // request stored in Settings.RequestId.
                Nexmo nexmo = new Nexmo
                {
                    api_key = "YOUR_NEXMO_API_KEY",
                    api_secret = "YOUR_NEXMO_API_SECRET",
                    request_id = Settings.RequestId,
                    code = String.Format("{0}{1}{2}{3}", txtFirst.Text.Trim(), txtSecond.Text.Trim(), txtThird.Text.Trim(), txtFourth.Text.Trim())
                };
                var otpResult = await new NexmoManager().ValidatePin(nexmo);
                // A null result (no reply) clears both loading flags and shows the generic message.
                if (otpResult != null)
                {
                    // Status 0 is the only success case; each other branch clears the entry, drops
                    // both loading flags and shows the message matched to its status.
                    if (otpResult.status == 0)
                    {
                        
                        // A positive UserId means an existing session, so only the mobile number
                        // is saved; otherwise a new account is created through SignUp.
                        if (SessionManager.UserId > 0)
                        {
                            var data = new StringBuilder();
                            authenticationViewModel.IsLoading = true;
                             profileViewModel.IsLoading = true;
                            // Stored as "+CountryCode-Mobile"; for example, country code 1 and
                            // mobile 5550100 give "+1-5550100".
                            profileViewModel.mobileUser = data.Append("+" + authenticationViewModel.CountryCode + "-" + authenticationViewModel.Mobile).ToString();
                            profileViewModel.SaveUserDetails();
                            authenticationViewModel.IsLoading = false;
                            profileViewModel.IsLoading = false;
                        }
                        else
                        {
                            authenticationViewModel.SignUp();
                        }
                        // SaveUserDetails and SignUp are not awaited, so the flags are cleared as soon
                        // as they return.
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                    }
                    else if (otpResult.status <= 6 || (otpResult.status > 7 && otpResult.status <= 14) || otpResult.status == 19)
                    {
                        // Statuses up to 6 (0 is handled above), 8 through 14, and 19 share this
                        // message; 7, 16 and 17 have their own, while 15, 18 and anything above 19
                        // reach the generic message.
                        EmptyEntry();
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                        await DisplayAlert("Oops!", "Your OTP just has been sent. Please wait for a moment.", "Done");
                    }
                    else if (otpResult.status == 7)
                    {
                        EmptyEntry();
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                        await DisplayAlert("Oops!", "The number you are trying to submit to is blacklisted and may not receive messages.", "Done");
                    }
                    else if (otpResult.status == 16)
                    {
                        EmptyEntry();
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                        await DisplayAlert("Oops!", "OTP is incorrect", "Done");
                    }
                    else if (otpResult.status == 17)
                    {
                        EmptyEntry();
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                        await DisplayAlert("Oops!", "Entered OTP has expired. Please Resend OTP to proceed.", "Done");
                    }
                    else
                    {
                        EmptyEntry();
                        authenticationViewModel.IsLoading = false;
                        profileViewModel.IsLoading = false;
                        await DisplayAlert("Oops!", "Something went wrong, please try again after some time.", "Done");
                    }
                }
                else
                {
                    authenticationViewModel.IsLoading = false;
                    profileViewModel.IsLoading = false;
                    await DisplayAlert("Oops!", "Something went wrong, please try again after some time.", "Done");
                }
            }
            else
            {
                // Non-SignUp pages skip any status check here, and VerifyUser receives the
                // concatenated box text untrimmed, unlike the SignUp path.
                authenticationViewModel.VerifyUser(txtFirst.Text + txtSecond.Text + txtThird.Text + txtFourth.Text);
            }
        }
        void Resend_Clicked(object sender, EventArgs e)
        {
            // Only raises IsResendOTP on the view model; no code is requested from this handler.
            authenticationViewModel.IsResendOTP = true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!hasAppeared)
            {
                // Flips false to true on the first appearance only, so every later return to the
                // page takes the EmptyEntry branch.
                hasAppeared = !hasAppeared;
            }
            else
            {
                EmptyEntry();
            }
            // Runs on every appearance, after any clearing, so entry always starts in the first
            // box.
            txtFirst.Focus();
        }
    }
}
