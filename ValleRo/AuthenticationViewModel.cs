/*
 * A view model behind the sign-in, sign-up, password-reset, one-time-code and profile-switch
 * screens, bound through its properties and commands. Login, Register and ForgotPassword validate
 * the bound fields, call GetAccessToken, and then call the user service. On success they write the
 * session token, user id, name, location and free time into SessionManager and App, and swap
 * App.Current.MainPage. Social sign-up is a two-step sequence: GetGoogleProfile,
 * GetFacebookProfile or GetMeetupMember first fills the shared id, platform and split-name fields,
 * and SignUp(SocialLogin) then posts them. The token stored under "CustomUserAccessToken" is what
 * AutoLogin later reads to restore a session, and GetAWSDetails chains into it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IO.Swagger.Api;
using IO.Swagger.Model;
using Plugin.DeviceInfo;
using Settings;
using Xamarin.Auth;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using NSServiceManager;
using System.Net.Http.Headers;
using IO.Swagger.Client;
using Plugin.Connectivity;
using System.Text.RegularExpressions;

namespace ValleRo
{
    /// <summary>
    /// One instance carries state across separate calls: the social profile fields feed SignUp, and
    /// ForgotPassword's userId feeds VerifyUser. Callers must therefore use the same instance for
    /// each step of a flow.
    /// </summary>
    public class AuthenticationViewModel : BaseViewModel
    {
        private string email;
        private string password;
        readonly IUserService userService;
        /// <summary>
        /// Tap guard shared by Login, Register and ForgotPassword. Each sets it to 1 before its
        /// first await and returns at once while it is not below 1. This means a tap on any of the
        /// three is ignored while one of them holds the guard. Every exit path sets it back to 0.
        /// </summary>
        int _tapCount = 0;
        private readonly ICommonService commonService;
        /// <summary>
        /// Filled only by the three social profile methods and read by SignUp(SocialLogin) and
        /// GetSocialUserDetails. platform is 1 for Google, 2 for Facebook and 3 for Meetup.
        /// GetSignUpUserData sends 0 for the email form instead.
        /// </summary>
        private string id;
        private int platform;
        private string confirmPassword;
        bool isSwitchActiveVisible;
        bool isSwitchInActiveVisible;
        bool isContactSwitchActiveVisible;
        bool isContactSwitchInActiveVisible;
        bool isEmailSwitchActiveVisible;
        bool isEmailSwitchInActiveVisible;
        private string firstName;
        private string lastName;
        private string mobile;
        private string countryCode;
        private string forgotPasswordEmail;

        public string OtpCode;
        /// <summary>
        /// userId and token are set by ForgotPassword from the server's reply. VerifyUser sends
        /// userId with the typed code and passes it on to ResetPasswordPage, so ForgotPassword must
        /// succeed on this instance first.
        /// </summary>
        public int userId;
        public string token;
        /// <summary>
        /// Rebuilt by AutoLogin for each item in the user-details reply. After the loop it holds
        /// just the last item.
        /// </summary>
        public List<UserDetailObject> UserDetailsList;

        public ICommand LoginClick { get; private set; }
        public ICommand SignUpClick { get; private set; }
        public ICommand ResetPasswordClick { get; private set; }
        public ICommand ResendClick { get; private set; }
       
        /// <summary>
        /// Resolved once in the constructor. The three Update*Setting methods write the new switch
        /// value into it after a successful server call.
        /// </summary>
        public ProfileViewModel profileViewModel { get; set; }
        
        /// <summary>
        /// Chooses between two outcomes. SendOtp and ForgotPassword show an "OTP resent" style
        /// alert when it is true, and push a new OTPPage when it is false. Register clears it
        /// before sending, and ForgotPassword clears it after a resend.
        /// </summary>
        bool isResendOTP;
        public bool IsResendOTP
        {
            set
            {
                isResendOTP = value;
                OnPropertyChanged("IsResendOTP");
            }
            get
            {
                return isResendOTP;
            }
        }
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                confirmPassword = value;
                OnPropertyChanged("ConfirmPassword");
            }
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                OnPropertyChanged("FirstName");
            }
        }
        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                OnPropertyChanged("LastName");
            }
        }
        public string Mobile
        {
            get { return mobile; }
            set
            {
                mobile = value;
                OnPropertyChanged("Mobile");
            }
        }
        public string CountryCode
        {
            get { return countryCode; }
            set
            {
                countryCode = value;
                OnPropertyChanged("CountryCode");
            }
        }
        public string ForgotPasswordEmail
        {
            get { return forgotPasswordEmail; }
            set
            {
                forgotPasswordEmail = value;
                OnPropertyChanged("ForgotPasswordEmail");
            }
        }
        /// <summary>
        /// The Is*SwitchActiveVisible / Is*SwitchInActiveVisible pairs are flipped together after a
        /// successful update. A pair therefore stays opposite only if it was set opposite to begin
        /// with. Both fields start false.
        /// </summary>
        public bool IsSwitchActiveVisible
        {
            set
            {
                isSwitchActiveVisible = value;
                OnPropertyChanged("IsSwitchActiveVisible");
            }
            get
            {
                return isSwitchActiveVisible;
            }
        }
        public bool IsSwitchInActiveVisible
        {
            set
            {
                isSwitchInActiveVisible = value;
                OnPropertyChanged("IsSwitchInActiveVisible");
            }
            get
            {
                return isSwitchInActiveVisible;
            }
        }
        public bool IsEmailSwitchActiveVisible
        {
            set
            {
                isEmailSwitchActiveVisible = value;
                OnPropertyChanged("IsEmailSwitchActiveVisible");
            }
            get
            {
                return isEmailSwitchActiveVisible;
            }
        }
        public bool IsEmailSwitchInActiveVisible
        {
            set
            {
                isEmailSwitchInActiveVisible = value;
                OnPropertyChanged("IsEmailSwitchInActiveVisible");
            }
            get
            {
                return isEmailSwitchInActiveVisible;
            }
        }
        public bool IsContactSwitchActiveVisible
        {
            set
            {
                isContactSwitchActiveVisible = value;
                OnPropertyChanged("IsContactSwitchActiveVisible");
            }
            get
            {
                return isContactSwitchActiveVisible;
            }
        }
        public bool IsContactSwitchInActiveVisible
        {
            set
            {
                isContactSwitchInActiveVisible = value;
                OnPropertyChanged("IsContactSwitchInActiveVisible");
            }
            get
            {
                return isContactSwitchInActiveVisible;
            }
        }

        public GooglelUserDetails GooglelUserDetails { get; set; }

        public MeetupLoggedInUser MeetupLoggedInUser { get; set; }
        public SocialUserDetails FacebookUserDetails { get; set; }

        /// <summary>
        /// Wires each command to its async void handler. CountryCode defaults to "1", the same
        /// value ClearFields restores.
        /// </summary>
        public AuthenticationViewModel()
        {
            commonService = new CommonService();
            SignUpClick = new Command(Register);
            LoginClick = new Command(Login);
            ResetPasswordClick = new Command(ForgotPassword);
            GooglelUserDetails = new GooglelUserDetails();
            MeetupLoggedInUser = new MeetupLoggedInUser();
            ResendClick = new Command(ResendOtp);
            userService = new UserService();
            CountryCode = "1";
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
        }

        /// <summary>
        /// Meetup step of social sign-up. On success it stores the member id as text, sets platform
        /// to 3, and splits the name into the social first and last name fields. It returns Status
        /// true only in that case. Exceptions are turned into an IsError result with the exception
        /// message rather than thrown.
        /// </summary>
        public async Task<ResultCustom> GetMeetupMember()
        {
            ResultCustom resultCustom;
            try
            {
                resultCustom = new ResultCustom();
                resultCustom.Status = false;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return resultCustom;
                }
                // IsLoading is raised here, and this method never lowers it again.
                IsLoading = true;
                ResponseData<MeetupLoggedInUser> responseData = await this.commonService.GetMeetupMember();
                if (responseData != null && responseData.Success)
                {
                    this.id = responseData.ResponseObject.Id.ToString();
                    this.platform = 3;
                    if (!String.IsNullOrEmpty(responseData.ResponseObject.Name))
                    {
                        GetName(responseData.ResponseObject.Name);
                    }
                    MeetupLoggedInUser = responseData.ResponseObject;
                    resultCustom.Status = true;
                }
                else
                {
                    resultCustom.Message = responseData.Message;
                }
                return resultCustom;
            }
            catch (Exception ex)
            {
                resultCustom = new ResultCustom();
                resultCustom.IsError = true;
                resultCustom.Message = ex.Message;
                return resultCustom;
            }
        }
        /// <summary>
        /// Written only by GetName and read by GetSocialUserDetails. They hold whichever profile
        /// name was split most recently.
        /// </summary>
        string firstNameSocial = string.Empty;
        string lastNameSocial = string.Empty;
        /// <summary>
        /// Keeps the first and last space-separated words and drops any in between. "Ada Mary
        /// Lovelace" gives "Ada" and "Lovelace". "Ada" gives "Ada" and an empty last name. "Ada "
        /// splits into "Ada" and "", so the last name is empty. The reset to empty below stops a
        /// longer earlier name from leaking into a one-word name.
        /// </summary>
        public void GetName(string name)
        {
            var nameResult = name.Split(' ');
            firstNameSocial = nameResult[0];
            lastNameSocial = string.Empty;
            if (nameResult.Length > 1)
            {
                lastNameSocial = nameResult[nameResult.Length - 1];
            }
        }
        /// <summary>
        /// Expects one of the Get*Profile methods to have succeeded just before, so that id,
        /// platform and the split name match the socialLogin value passed in. Only the id property
        /// matching that value is set on the user. The default case sends no social id at all.
        /// </summary>
        public async Task SignUp(SocialLogin socialLogin)
        {
            try
            {
                User user = GetSocialUserDetails();
                switch (socialLogin)
                {
                    case SocialLogin.Facebook:
                        user.fb_id = this.id;
                        break;
                    case SocialLogin.Google:
                        user.google_id = this.id;
                        break;
                    case SocialLogin.Meetup:
                        user.meetup_id = this.id;
                        break;
                    default:
                        break;
                }

                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return;
                }
                try
                {

                    IsLoading = true;
                    // GetAccessToken's return value is not used. Success is judged only by whether
                    // SessionManager.AccessToken is non-empty afterwards, because the service
                    // calls below rely on it.
                    var result = await GetAccessToken();
                    if (string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        return;
                    }
                    ResponseData<ServiceResponse<SocialSignUpUserResponse>> responseData =
                        await userService.SocialSignUpService(App.ServerUrl + "/api/sociallogin/", user);
                    // Both the transport result (Success) and the body's StatusCode must agree. A
                    // 111 body status and every other failure only show an alert, and the session
                    // is left unchanged.
                    if (responseData.Success && responseData.ResponseObject.StatusCode == 200)
                    {
                        SessionManager.AccessToken = responseData.ResponseObject.Data.access_token;
                        // The token is persisted under "CustomUserAccessToken" as well as kept in
                        // SessionManager. AutoLogin reads that setting on the next start, and
                        // SignOut blanks it.
                        AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", SessionManager.AccessToken);
                        Settings.LastLoggedInUser = responseData.ResponseObject.Data.email;
                        SessionManager.UserName = responseData.ResponseObject.Data.firstname + ' ' + responseData.ResponseObject.Data.lastname;

                        bool isExistingUser = responseData.ResponseObject.Data.is_existing_user;
                        SessionManager.UserId = responseData.ResponseObject.Data.id;
                        // Only the first free-time entry is kept, converted by ToLocalFreeTime. A
                        // null list throws here and ends in the inner catch's alert.
                        if (responseData.ResponseObject.Data.user_free_time.Count > 0)
                        {
                            App.IsSetFreeTime = true;
                            SessionManager.UserFreeTime = ToLocalFreeTime(responseData.ResponseObject.Data.user_free_time[0]);
                        }
                        if (isExistingUser)
                        {
                            // App.UserLocation is always built with two commas, so later splits
                            // yield three parts. Null parts become empty strings.
                            App.UserLocation = responseData.ResponseObject.Data.city + "," + responseData.ResponseObject.Data.state + "," + responseData.ResponseObject.Data.country;
                            // Plain concatenation with no trimming or null checks, used only for
                            // its length below. For example, "Pune" + "MH" + "IN" gives
                            // "PuneMHIN", 8 characters.
                            string cityState = responseData.ResponseObject.Data.city + responseData.ResponseObject.Data.state + responseData.ResponseObject.Data.country;

                            ResponseData<ServiceResponse<List<UserInterestResponse>>> userInterestRes = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
                            // The page is chosen in this order. A failed or empty interest fetch
                            // leads to SelectInterestPage. With interests present, a cityState
                            // longer than 5 characters leads to MainPage, and a shorter one to
                            // SearchLocationPage("UserLocation", false). With "PuneMHIN" (8
                            // characters) and at least one interest, the result is MainPage.
                            App.Current.MainPage = userInterestRes.Success && userInterestRes.ResponseObject.StatusCode == 200 && userInterestRes.ResponseObject.Data.Count > 0 ? (cityState.Length > 5 ? new NavigationPage(new MainPage()) as Page : new NavigationPage(new SearchLocationPage("UserLocation", false))) : new NavigationPage(new SelectInterestPage());
                            cityState = null;
                        }
                        else
                        {
                            // New social users skip the interest and location check and land on
                            // the privacy and terms WebPage as the root page.
                            SuccessfullSignUpAction.Invoke();
                        }
                    }
                    else if (responseData.Success && responseData.ResponseObject.StatusCode == 111)
                    {
                        // The 111 body status gets the same text as other failures, with only the
                        // title changed.
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Message", "OK");

                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                    responseData = null;
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                IsLoading = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private User GetSocialUserDetails()
        {
            // Builds the social sign-up body from the split name and the current platform.
            // device_type is "1" on Android and "0" on any other runtime. When no "FcmToken"
            // setting exists, the literal text "FcmToken" is sent as device_token.
            return new User
            {
                firstname = firstNameSocial,
                lastname = lastNameSocial,
                device_id = CrossDeviceInfo.Current.Id,
                device_token = AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty) == String.Empty ? "FcmToken" : AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty),
                device_type = Device.RuntimePlatform.Equals("Android") ? "1" : "0",
                registration_platform = platform
            };
        }
        /// <summary>
        /// Google step of social sign-up. It sets id and platform 1, splits the name, and keeps the
        /// full profile in GooglelUserDetails. Unlike the Meetup and Facebook paths, it makes no
        /// connectivity check first. A null reply throws in the else branch and comes back as an
        /// IsError result.
        /// </summary>
        public async Task<ResultCustom> GetGoogleProfile()
        {
            ResultCustom resultCustom;
            try
            {
                resultCustom = new ResultCustom();
                resultCustom.Status = false;

                ResponseData<GooglelUserDetails> responseData = await this.commonService.GetGoogleProfile();

                if (responseData != null && responseData.Success)
                {
                    this.id = responseData.ResponseObject.Id;
                    this.platform = 1;
                    if (!string.IsNullOrEmpty(responseData.ResponseObject.Name))
                    {
                        GetName(responseData.ResponseObject.Name);
                    }
                    GooglelUserDetails = responseData.ResponseObject;
                    resultCustom.Status = true;
                }
                else
                {
                    resultCustom.Message = responseData.Message;
                }
                return resultCustom;
            }
            catch (Exception ex)
            {
                resultCustom = new ResultCustom();
                resultCustom.IsError = true;
                resultCustom.Message = ex.Message;
                return resultCustom;
            }
        }
        /// <summary>
        /// Facebook step, given the account that Xamarin.Auth returned. A null profile gives Status
        /// false with a fixed message rather than an error. A profile with an empty name leaves the
        /// social name fields as they were from any earlier call.
        /// </summary>
        public async Task<ResultCustom> GetFacebookProfile(Account account)
        {
            ResultCustom resultCustom;
            try
            {
                resultCustom = new ResultCustom();
                resultCustom.Status = false;

                SocialUserDetails socialUserDetails = await this.commonService.GetFacebookMember(account);

                if (socialUserDetails != null)
                {
                    this.id = socialUserDetails.Id;
                    this.platform = 2;
                    if (!string.IsNullOrEmpty(socialUserDetails.Name))
                    {
                        GetName(socialUserDetails.Name);
                    }
                    FacebookUserDetails = socialUserDetails;
                    resultCustom.Status = true;
                }
                else
                {
                    resultCustom.Message = "oops something is wrong!";
                }
                return resultCustom;
            }
            catch (Exception ex)
            {
                resultCustom = new ResultCustom();
                resultCustom.IsError = true;
                resultCustom.Message = ex.Message;
                return resultCustom;
            }
        }
        /// <summary>
        /// Handler for ResendClick. It checks Mobile and the countryCode field for non-empty values
        /// before reusing SendOtp. The caller is expected to have set IsResendOTP so that SendOtp
        /// shows an alert instead of pushing another OTPPage.
        /// </summary>
        async void ResendOtp()
        {
            if (!string.IsNullOrEmpty(Mobile) && !string.IsNullOrEmpty(countryCode))
            {
                await SendOtp();
            }
            else
            {
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// Resets every form field to empty, except CountryCode, which goes back to its default
        /// "1".
        /// </summary>
        public void ClearFields()
        {
            ForgotPasswordEmail = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            ConfirmPassword = string.Empty;
            Password = string.Empty;
            Mobile = string.Empty;
            CountryCode = "1";
            Email = string.Empty;
        }
        /// <summary>
        /// Returns false after the first format failure, with that failure's own alert. Empty
        /// fields do not stop the checks; they are collected into one "All fields are required"
        /// alert at the end. The password is accepted when it has 6 to 15 characters inclusive, so
        /// "abc12" (5) fails and a 15-character password passes. Every return path sets _tapCount
        /// back to 0.
        /// </summary>
        private bool LoginValidate()
        {
            bool isSuccess = true;
            bool allFieldsFilled = true;
            if (string.IsNullOrEmpty(Email))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                // The email is trimmed before a case-insensitive match. The Email property itself
                // keeps any surrounding spaces and is sent that way.
                if (!Regex.IsMatch(Email.Trim(), @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
                {
                    App.Instance.Alert("Invalid email ID", "Alert", "OK");
                    _tapCount = 0;
                    return false;
                }
            }
            if (string.IsNullOrEmpty(Password))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                if (Password.Length < 6 || password.Length > 15)
                {
                    App.Instance.Alert("Password should be atleast 6 and less than 15 characters", "Alert", "OK");
                    _tapCount = 0;
                    return false;
                }
            }
            // This point is reached only when no format check failed. isSuccess is false exactly
            // when a field was empty.
            if (!allFieldsFilled)
            {
                App.Instance.Alert("All fields are required", "Alert", "OK");
            }
            _tapCount = 0;
            return isSuccess;
        }
        /// <summary>
        /// Body for the sign-in call: the email and password as typed, plus device data built the
        /// same way as in GetSocialUserDetails.
        /// </summary>
        private User GetLoginUserData()
        {
            return new User
            {
                password = Password,
                email = Email,
                device_id = CrossDeviceInfo.Current.Id,
                device_token = AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty) == String.Empty ? "FcmToken" : AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty),
                device_type = Device.RuntimePlatform.Equals("Android") ? "1" : "0",
            };
        }
        /// <summary>
        /// Handler for LoginClick. The order is tap guard, connectivity check, validation,
        /// GetAccessToken, sign-in, then session setup and the choice of root page. Any exception
        /// ends in the generic alert with the guard released.
        /// </summary>
        async void Login()
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    _tapCount = 0;
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return;
                }
                
                try
                {
                    // A false result has already shown its alert inside LoginValidate, so nothing
                    // more is shown here.
                    if (LoginValidate())
                    {
                        IsLoading = true;
                        var result = await GetAccessToken();
                        if (string.IsNullOrEmpty(SessionManager.AccessToken))
                        {
                            _tapCount = 0;
                            IsLoading = false;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            return;
                        }
                        ResponseData<ServiceResponse<SignInUserResponse>> responseData =
                        await userService.SignInService(App.ServerUrl + "/api/signin/", GetLoginUserData());

                        // A body StatusCode of 111 is the only case reported as invalid
                        // credentials. Every other failure gets the generic alert.
                        if (responseData.Success && responseData.ResponseObject.StatusCode == 200)
                        {
                            SessionManager.AccessToken = responseData.ResponseObject.Data.access_token;
                            AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", SessionManager.AccessToken);
                            Settings.LastLoggedInUser = responseData.ResponseObject.Data.email;
                            SessionManager.UserName = responseData.ResponseObject.Data.firstname + ' ' + responseData.ResponseObject.Data.lastname;
                            SessionManager.UserId = responseData.ResponseObject.Data.id;
                            App.UserLocation = responseData.ResponseObject.Data.city + "," + responseData.ResponseObject.Data.state + "," + responseData.ResponseObject.Data.country;
                            if (responseData.ResponseObject.Data.user_free_time.Count > 0)
                            {
                                App.IsSetFreeTime = true;
                                SessionManager.UserFreeTime = ToLocalFreeTime(responseData.ResponseObject.Data.user_free_time[0]);
                            }
                            // Set only when city, state and country are all non-empty, and then
                            // trimmed, so a partial location gives "". For example, "Ny" + "NY" +
                            // "US" gives "NyNYUS", 6 characters, above the 4 needed for MainPage.
                            // Any missing part sends the user to SearchLocationPage.
                            string cityState = !string.IsNullOrEmpty(responseData.ResponseObject.Data.city) && !string.IsNullOrEmpty(responseData.ResponseObject.Data.state) && !string.IsNullOrEmpty(responseData.ResponseObject.Data.country) ? (responseData.ResponseObject.Data.city.Trim() + responseData.ResponseObject.Data.state.Trim() + responseData.ResponseObject.Data.country.Trim()) : string.Empty;
                            ResponseData<ServiceResponse<List<UserInterestResponse>>> userInterestRes = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
                            // Same three-way page choice as social sign-up, but with a threshold
                            // of more than 4 characters.
                            App.Current.MainPage = userInterestRes.Success && userInterestRes.ResponseObject.StatusCode == 200 && userInterestRes.ResponseObject.Data.Count > 0 ? (cityState.Length > 4 ? new NavigationPage(new MainPage()) as Page : new NavigationPage(new SearchLocationPage("UserLocation", false))) : new NavigationPage(new SelectInterestPage());
                            _tapCount = 0;
                            cityState = null;
                        }
                        else if (responseData.Success && responseData.ResponseObject.StatusCode == 111)
                        {
                            _tapCount = 0;
                            await App.Instance.Alert("Invalid Credentials. Please try again", "Alert", "OK");
                        }
                        else
                        {
                            _tapCount = 0;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                        responseData = null;
                    }
                    // Also reached when validation fails, so the guard is always released on paths
                    // that do not throw.
                    _tapCount = 0;
                }
                catch (Exception ex)
                {
                    _tapCount = 0;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                // Runs after the catch too, so the spinner stops on every path of an accepted tap.
                IsLoading = false;
            }
        }
        /// <summary>
        /// Checks fields in this order: first name, country code (1 to 3 characters), mobile (at
        /// least 10 characters), email pattern, password length (6 to 15), password letter and
        /// digit, and password confirmation. A format failure returns false at once with its own
        /// alert. Empty fields are gathered into one final alert. LastName is never required.
        /// </summary>
        private bool SignUpValidate()
        {
            bool isSuccess = true;
            bool allFieldsFilled = true;
            if (string.IsNullOrEmpty(FirstName))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            if (string.IsNullOrEmpty(CountryCode))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                if (CountryCode.Length < 1 || CountryCode.Length > 3)
                {
                    App.Instance.Alert("Invalid Country Code", "Alert", "OK");
                    return false;
                }
            }
            if (string.IsNullOrEmpty(Mobile))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                // Only the length is checked, not the characters. "12345abcde" passes, while
                // "555123" fails with 6 characters.
                if (Mobile.Length < 10)
                {
                    App.Instance.Alert("Invalid Mobile No.", "Alert", "OK");
                    return false;
                }
            }
            if (string.IsNullOrEmpty(Email))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                if (!Regex.IsMatch(Email.Trim(), @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
                {
                    App.Instance.Alert("Invalid email ID", "Alert", "OK");
                    return false;
                }
            }
            if (string.IsNullOrEmpty(Password))
            {
                isSuccess = false;
                allFieldsFilled = false;
            }
            else
            {
                if (Password.Length < 6 || password.Length > 15)
                {
                    App.Instance.Alert("Password should be atleast 6 and less than 15 characters", "Alert", "OK");
                    return false;
                }

                // The letter and digit check and the confirmation check run only when the password
                // is non-empty and within the length range.
                if (CheckAplhaNumeric(Password) == false)
                {
                    App.Instance.Alert("Password should be alphanumeric", "Alert", "OK");
                    return false;
                }
                if (!Password.Equals(ConfirmPassword))
                {
                    App.Instance.Alert("Password and Confirm Password does not match", "Oops!", "OK");
                    return false;
                }
            }
            // A form with some empty fields and no format error reaches this point and shows one
            // combined alert.
            if (!allFieldsFilled)
            {
                App.Instance.Alert("All fields are required", "Alert", "OK");

            }
            return isSuccess;


        }
        /// <summary>
        /// True when at least one digit and at least one letter appear anywhere in the string.
        /// Other characters are allowed. "abc123" and "a1!" pass, while "abcdef" and "123456" fail.
        /// char.IsLetter accepts non-ASCII letters as well.
        /// </summary>
        bool CheckAplhaNumeric(string data)
        {
            bool letterPresent = false;
            bool numberPresent = false;

            foreach (char c in data)
            {
                if (char.IsDigit(c))
                    numberPresent = true;
                if (char.IsLetter(c))
                    letterPresent = true;
            }
            return (letterPresent && numberPresent);
        }
        /// <summary>
        /// Body for the email sign-up call. registration_platform is 0, unlike the social values 1
        /// to 3. mobile is joined as "+" + CountryCode + "-" + Mobile, so "1" and "1234567890"
        /// become "+1-1234567890".
        /// </summary>
        private User GetSignUpUserData()
        {
            return new User
            {
                firstname = FirstName,
                lastname = LastName,
                password = Password,
                confirm_password = ConfirmPassword,
                device_id = CrossDeviceInfo.Current.Id,
                device_token = AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty) == String.Empty ? "FcmToken" : AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty),
                device_type = Device.RuntimePlatform.Equals("Android") ? "1" : "0",
                registration_platform = 0,
                email = Email,
                mobile = '+' + CountryCode + '-' + Mobile
            };
        }
        /// <summary>
        /// Handler for SignUpClick. It validates the form, makes sure a token exists, and asks the
        /// server whether the email is free. Only a free email leads to SendOtp. The account itself
        /// is not created here; SignUp() posts GetSignUpUserData later, using these same bound
        /// fields.
        /// </summary>
        async void Register()
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    _tapCount = 0;
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    return;
                }
                // The email check body carries only the email, as typed and untrimmed.
                User user = new User();
                user.email = Email;
                try
                {
                    IsLoading = true;
                    if (SignUpValidate())
                    {
                        IsLoading = true;
                        var result = await GetAccessToken();
                        // Only a null token stops here. An empty token goes on to the email check.
                        if (SessionManager.AccessToken == null)
                        {
                            _tapCount = 0;
                            IsLoading = false;
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            return;
                        }
                        ResponseData<ServiceResponse<CheckUserResponse>> chk =
                                                 await userService.CheckUserExistService(App.ServerUrl + "/api/checkemail/", user);
                        if (chk != null && chk.Success)
                        {
                            // A body StatusCode of 200 means the email can be used. Any other body
                            // status is reported as an existing user.
                            if (chk.ResponseObject.StatusCode == 200)
                            {
                                // Cleared so that SendOtp opens the OTP screen rather than
                                // treating this as a resend.
                                IsResendOTP = false;
                                await SendOtp();
                            }
                            else
                            {
                                await App.Instance.Alert("User with this email already exists", "Alert", "OK");
                            }
                        }
                        else
                        {
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }

                    }
                    _tapCount = 0;
                }
                catch (Exception ex)
                {
                    _tapCount = 0;
                    IsLoading = false;
                    return;
                }
                IsLoading = false;
            }
        }
        /// <summary>
        /// Sends a one-time code to CountryCode plus Mobile and branches on the numeric status in
        /// the reply. Status 0 keeps the request id and either alerts (resend) or opens
        /// OTPPage("SignUp"). Status 3, status 7, statuses 16 and 17, and any status not listed
        /// below each show an alert. Statuses below 3, 4 to 6, 8 to 14 and 19 also open the OTP
        /// screen unless this is a resend.
        /// </summary>
        public async Task SendOtp()
        {
            if (!string.IsNullOrEmpty(Mobile))
            {
                try
                {
                    IsLoading = true;
                    NexmoManager manager = new NexmoManager();
                    // number joins CountryCode and the trimmed Mobile with no plus sign or
                    // separator, so "1" and "1234567890" become "11234567890".
                    var dataToSend = new Nexmo
                    {
                        api_key = "YOUR_NEXMO_API_KEY",
                        api_secret = "YOUR_NEXMO_API_SECRET",
                        number = string.Format("{0}{1}", CountryCode, Mobile.Trim()),
                        brand = "Veib",
                    };
                    Nexmo.MobileVerificationResponse res = null;
                    res = await manager.SendSMS(dataToSend);
                    if (res != null)
                    {
                        if (res.status == 0)
                        {
                            // The request id is stored in Settings, and only on status 0, so that
                            // a later step can refer to this request.
                            Settings.RequestId = res.request_id;
                            try
                            {
                                // IsResendOTP decides whether the user stays on the current screen
                                // with an alert or is taken to a new modal OTP page.
                                if (IsResendOTP == true)
                                {
                                    await App.Instance.Alert("OTP resent to you.", "Message", "OK");
                                }
                                else
                                {
                                    // App.OTPScreenText is set before the push, formatted as
                                    // "+1-1234567890", so the OTP page can show where the code
                                    // went.
                                    App.OTPScreenText = "+" + CountryCode + "-" + Mobile;
                                    await Navigation.PushModalAsync(new OTPPage("SignUp"));
                                }
                                IsLoading = false;
                            }
                            catch (Exception ex)
                            {
                                IsLoading = false;
                                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            }
                        }
                        else if (res.status == 3)
                        {
                            IsLoading = false;
                            await App.Instance.Alert("Invalid Country code or mobile number", "Error", "Done");
                        }
                        else if (res.status < 3 || (res.status > 3 && res.status < 7))
                        {
                            // On these statuses a resend only alerts, while a first send still
                            // opens the OTP screen, even though status 0 was not returned.
                            if (IsResendOTP == true)
                            {
                                IsLoading = false;
                                await App.Instance.Alert("Your OTP just has been sent. Please wait for a moment.", "Oops!", "Done");
                            }
                            else
                            {
                                App.OTPScreenText = "+" + CountryCode + "-" + Mobile;
                                await Navigation.PushModalAsync(new OTPPage("SignUp"));
                                IsLoading = false;
                            }
                        }
                        else if ((res.status > 7 && res.status < 15) || res.status == 19)
                        {
                            if (IsResendOTP == true)
                            {
                                IsLoading = false;
                                await App.Instance.Alert("Your OTP just has been sent. Please wait for sometime.", "Oops!", "Done");
                            }
                            else
                            {
                                App.OTPScreenText = "+" + CountryCode + "-" + Mobile;
                                await Navigation.PushModalAsync(new OTPPage("SignUp"));
                                IsLoading = false;
                            }
                        }
                        else if (res.status == 7)
                        {
                            IsLoading = false;
                            await App.Instance.Alert("The number you are trying to submit to is blacklisted and may not receive messages.", "Oops!", "Done");
                        }
                        else if (res.status == 16 || res.status == 17)
                        {
                            IsLoading = false;
                            await App.Instance.Alert("Entered OTP has expired. Please Resend OTP to proceed.", "Oops!", "Done");
                        }
                        else
                        {
                            // Every status not matched above, for example 15, 18 or 20, ends here.
                            IsLoading = false;
                            await App.Instance.Alert("Something went wrong, please try again after some time.", "Oops!", "Cancel");
                        }
                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                    res = null;
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                // Runs after the catch as well, so the spinner is always cleared once a send was
                // attempted.
                IsLoading = false;
            }
            else
            {
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        /// <summary>
        /// Creates the email account from the current form fields. On a 200 body it stores the
        /// session token, email, user id and name the same way Login does, then pushes the privacy
        /// and terms page. It does not validate the fields again, so the bound values must still be
        /// the ones SignUpValidate accepted.
        /// </summary>
        public async void SignUp()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                var result = await GetAccessToken();

                if (string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    return;
                }
                ResponseData<ServiceResponse<CustonSignUpUserResponse>> responseData =
                    await userService.CustomSignUpService(App.ServerUrl + "/api/signup/", GetSignUpUserData());
                if (responseData.Success && responseData.ResponseObject.StatusCode == 200)
                {
                    SessionManager.AccessToken = responseData.ResponseObject.Data.access_token;
                    AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", SessionManager.AccessToken);
                    Settings.LastLoggedInUser = responseData.ResponseObject.Data.email;
                    SessionManager.UserId = responseData.ResponseObject.Data.id;
                    SessionManager.UserName = responseData.ResponseObject.Data.firstname + ' ' + responseData.ResponseObject.Data.lastname;
                    // The new user is taken to the privacy and terms page as a modal page, not to
                    // the interest or location screens used after login.
                    await Navigation.PushModalAsync(new WebPage(App.ServerUrl + "/api/staicpagescontent/privacy", "Privacy Policy & Terms of Use", true));
                }
                else if (responseData.Success && responseData.ResponseObject.StatusCode == 111)
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    // On a 111 body status, the topmost modal page is closed after the alert.
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                responseData = null;


            }
            catch (Exception ex)
            {
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        /// <summary>
        /// Handler for ResetPasswordClick. It validates ForgotPasswordEmail, asks the server for a
        /// reset code, and stores the returned user id, which VerifyUser needs later. Unlike Login,
        /// it raises IsLoading before the guard's checks, so every early return lowers it again.
        /// </summary>
        async void ForgotPassword()
        {
            if (_tapCount < 1)
            {
                IsLoading = true;
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    IsLoading = false;
                    _tapCount = 0;
                    return;
                }
                User user = new User();
                user.email = ForgotPasswordEmail;
                // An empty email and a badly formed email each alert and return early, releasing
                // the guard and the spinner.
                if (string.IsNullOrEmpty(ForgotPasswordEmail))
                {
                    await App.Instance.Alert("Please Enter Email", "Alert", "OK");
                    this.IsLoading = false;
                    _tapCount = 0;
                    return;
                }
                else if(!Regex.IsMatch(ForgotPasswordEmail.Trim(), @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
                {
                    await App.Instance.Alert("Invalid email ID", "Alert", "OK");
                    this.IsLoading = false;
                    _tapCount = 0;
                    return;
                }
                else
                {
                    try
                    {
                        var result = await GetAccessToken();
                        // When no token could be obtained, nothing is shown and the method falls
                        // through to the cleanup at the end.
                        if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                        {
                            ResponseData<ServiceResponse<ForgotPasswordResponse>> responseData =
                            await userService.ForgotPasswordService(App.ServerUrl + "/api/forgotpassword/", user);
                        
                            if (responseData.Success && responseData.ResponseObject.StatusCode == 200)
                            {
                                // userId is always overwritten on a 200 reply. token keeps its
                                // earlier value when the reply's token is empty.
                                userId = responseData.ResponseObject.Data.user;
                                if (!string.IsNullOrEmpty(responseData.ResponseObject.Data.token))
                                {
                                    token = responseData.ResponseObject.Data.token;
                                }
                                // A resend only alerts and clears the flag. A first request clears
                                // App.IsPagePush, shows the email on the OTP screen, and opens
                                // OTPPage("Reset").
                                if (this.IsResendOTP)
                                {
                                    await App.Instance.Alert("OTP resent to you.", "Message", "OK");
                                    this.IsResendOTP = false;
                                }
                                else
                                {
                                    App.IsPagePush = false;
                                    App.OTPScreenText = ForgotPasswordEmail;
                                    await Navigation.PushModalAsync(new OTPPage("Reset"));
                                }
                            }
                            else if (responseData.Success && responseData.ResponseObject.StatusCode == 111)
                            {
                                // Shows the first server-side error text. If the reply has no
                                // non_field_errors entries this throws, and the catch shows the
                                // generic alert instead.
                                await App.Instance.Alert(responseData.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                            }
                            else
                            {
                                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            }
                            responseData = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
                // Cleanup runs on every path that gets past validation, including the silent one
                // with no token.
                user = null;
                _tapCount = 0;
                IsLoading = false;
            }
        }
        /// <summary>
        /// Does nothing when there is no access token. Otherwise it calls the sign-out endpoint,
        /// then clears the stored token setting and the session's id, name and free time, and
        /// resets the root page to StartPage. The reply itself is not checked, so the local session
        /// is cleared even if the call fails without throwing.
        /// </summary>
        public async void SignOut()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    IsLoading = true;
                    ResponseData<ServiceResponse<string>> responseData =
                        await userService.SignOutService(App.ServerUrl + "/api/signout/");

                    // Blanking "CustomUserAccessToken" is what stops AutoLogin from restoring this
                    // session on the next start.
                    AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", string.Empty);
                    SessionManager.UserId = 0;
                    SessionManager.UserName = string.Empty;
                    SessionManager.UserFreeTime = null;
                    App.Current.MainPage = new NavigationPage(new StartPage());
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        /// <summary>
        /// The server's free time is in UTC; it is kept in local form, as CreateEventViewModel does
        /// after a save.
        /// </summary>
        static FreeTimeEventResponse ToLocalFreeTime(FreeTimeEventResponse freeTime)
        {
            // The date and time strings are joined and parsed. A result with no offset has an
            // unspecified Kind, and ToLocalTime treats that as UTC. For example, a start_time of
            // "18:30:00" on a device at UTC+5:30 becomes "00:00:00", and start_date moves forward
            // one day.
            DateTime start = DateTime.Parse(freeTime.start_date + " " + freeTime.start_time).ToLocalTime();
            DateTime end = DateTime.Parse(freeTime.end_date + " " + freeTime.end_time).ToLocalTime();
            // The same object that was passed in is changed and returned, so the caller's instance
            // now holds local values.
            freeTime.start_date = start.Date.ToString("yyyy-MM-dd");
            freeTime.start_time = start.ToString("HH:mm:ss");
            freeTime.end_date = end.Date.ToString("yyyy-MM-dd");
            freeTime.end_time = end.ToString("HH:mm:ss");
            return freeTime;
        }
        /// <summary>
        /// Restores a session from the persisted "CustomUserAccessToken". It loads the user
        /// details, sets the session name, id, location and free time, and picks the root page with
        /// the same rules as Login. When no token is stored or the details reply is not usable, it
        /// only lowers IsLoading and leaves the current page in place.
        /// </summary>
        public async void AutoLogin()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                IsLoading = true;
                string FcmToken = AppSettings.GetValueOrDefault<string>("FcmToken", String.Empty);

                string UserToken = string.Empty;
                string cityState = string.Empty;
                // The token must be placed in SessionManager before the details call, which relies
                // on it.
                if (!string.IsNullOrEmpty(AppSettings.GetValueOrDefault<string>("CustomUserAccessToken", string.Empty)))
                {
                    UserToken = AppSettings.GetValueOrDefault<string>("CustomUserAccessToken", string.Empty);
                    SessionManager.AccessToken = UserToken;
                    UserDetailResponse userDetailResponse = await new MainServices().Get<UserDetailResponse>("/api/detailsuser/");
                    if (userDetailResponse.status == 200 && userDetailResponse.response != null && userDetailResponse.response.Count > 0)
                    {
                        // Each item gets its own session setup, interest fetch and page swap. With
                        // more than one item, the last one wins.
                        foreach (var item in userDetailResponse.response)
                        {
                            UserDetailsList = new List<UserDetailObject>();
                            UserDetailsList.Add(item);
                            SessionManager.AccessToken = UserToken;
                            SessionManager.UserName = item.firstname + ' ' + item.lastname;
                            SessionManager.UserId = item.id;
                            App.UserLocation = item.city + "," + item.state + "," + item.country;

                            if (item.user_free_time.Count > 0)
                            {
                                App.IsSetFreeTime = true;
                                // Copies the first free-time entry into a new
                                // FreeTimeEventResponse, with user set to this item's id. Its
                                // activities are copied one by one below, with each image passed
                                // through PageHelper.GetInterestImage.
                                FreeTimeEventResponse freeTimeEventResponse = new FreeTimeEventResponse 
                                {
                                    id = item.user_free_time[0].id,
                                    start_date = item.user_free_time[0].start_date,
                                    end_date = item.user_free_time[0].end_date,
                                    start_time = item.user_free_time[0].start_time,
                                    end_time = item.user_free_time[0].end_time,
                                    user = item.id
                                };
                                List<UserFreeTimeActivity> userFreeTimeActivities = new List<UserFreeTimeActivity>();
                                foreach (var item1 in item.user_free_time[0].user_free_time_activity)
                                {
                                    UserFreeTimeActivity userFreeTimeActivity = new UserFreeTimeActivity
                                    {
                                        activity = new InterestActivity
                                        {
                                            id = item1.activity.id,
                                            description = item1.activity.description,
                                            image = PageHelper.GetInterestImage(item1.activity.image),
                                            is_active = item1.activity.is_active,
                                            title = item1.activity.title
                                        },
                                    };
                                    userFreeTimeActivities.Add(userFreeTimeActivity);
                                }
                                freeTimeEventResponse.user_free_time_activity = userFreeTimeActivities;
                                // Converting the copy means the item's own free-time entry keeps
                                // its server values.
                                SessionManager.UserFreeTime = ToLocalFreeTime(freeTimeEventResponse);
                            }
                            // Same rule as in Login: all three location parts must be non-empty to
                            // produce a cityState, and it must be longer than 4 characters to land
                            // on MainPage.
                            cityState = (!string.IsNullOrEmpty(item.city) && !string.IsNullOrEmpty(item.state) && !string.IsNullOrEmpty(item.country)) ? (item.city.Trim() + item.state.Trim() + item.country.Trim()) : string.Empty;
                                ResponseData<ServiceResponse<List<UserInterestResponse>>> userInterestRes = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
                                App.Current.MainPage = userInterestRes.Success && userInterestRes.ResponseObject.StatusCode == 200 && userInterestRes.ResponseObject.Data.Count > 0 ? (cityState.Length > 4 ? new NavigationPage(new MainPage()) as Page : new NavigationPage(new SearchLocationPage("UserLocation", false))) : new NavigationPage(new SelectInterestPage());
                                cityState = null;
                        }
                    }
                    else
                    {
                        IsLoading = false;
                    }
                    UserToken = null;
                }
                else
                {
                    IsLoading = false;
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }

            IsLoading = false;
        }
        /// <summary>
        /// Each getter returns a new delegate on every read. Invoking it only shows an alert or
        /// sets MainPage, with no other state involved.
        /// </summary>
        public Action NoInternetAction
        {
            get
            {
                return async () =>
                {
                    await App.Instance.Alert("Connection Problem", "There was a problem connecting. Please try again", "OK");
                };
            }
        }
        public Action SuccessfullLoginAction
        {
            get
            {
                return () =>
                {
                    App.Current.MainPage = new NavigationPage(new MainPage());
                };
            }
        }
        /// <summary>
        /// SignUp(SocialLogin) invokes this for new social users. Unlike SignUp(), it makes the
        /// privacy page the root instead of pushing it.
        /// </summary>
        public Action SuccessfullSignUpAction
        {
            get
            {
                return () =>
                {
                    App.Current.MainPage = new NavigationPage(new WebPage(App.ServerUrl + "/api/staicpagescontent/privacy", "Privacy Policy & Terms of Use", true));
                };
            }
        }


        public Action AlertAction
        {
            get
            {
                return async () =>
                {
                    await App.Navigation.PopAsync(true);
                };
            }
        }


        /// <summary>
        /// Sends the notification flag through MainServices. A 200 reply with a body flips the two
        /// notification switch flags and copies the server's notification_status into
        /// profileViewModel. A 401 reply starts SignOut without awaiting it, and other replies show
        /// an alert.
        /// </summary>
        public async Task UpdateUserNotifticationSetting(bool isActive)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                IsLoading = true;

                Bodydata body = new Bodydata();
                body.NotificationStatus = isActive;

                // Only a null token is rejected here. An empty string is still sent.
                if (SessionManager.AccessToken != null)
                {
                    UpdateUserResponse responseData = await new MainServices().Put<UpdateUserResponse>("/api/updateuser/", body);
                    if (responseData != null && responseData.status == 200 && responseData.response != null)
                    {
                        IsSwitchActiveVisible = !IsSwitchActiveVisible;
                        IsSwitchInActiveVisible = !IsSwitchInActiveVisible;

                        // The profile takes the value the server reports, not isActive, so it
                        // shows what was actually saved.
                        profileViewModel.IsNotificationEnabled = responseData.response.notification_status;
                        IsLoading = false;
                    }
                    else if (responseData != null && responseData.status == 401)
                    {
                        SignOut();
                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                    responseData = null;
                }
                else
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }
            IsLoading = false;
        }

        /// <summary>
        /// Saves the show-email setting. The current contact switch flag is sent with it, so the
        /// other setting is written back as it was, and the location is parsed from
        /// App.UserLocation. On success it flips the email switch pair and sets
        /// profileViewModel.IsDisplayEmailEnabled to isActive.
        /// </summary>
        public async Task UpdateUserDisplayEmailSetting(bool isActive)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                IsLoading = true;
                UserInfoUpdate user = new UserInfoUpdate();
                user.is_email_display = isActive;
                // This has to be read before the call. It is the contact setting's current value,
                // and the server update includes it.
                user.is_mobile_display = IsContactSwitchActiveVisible;

                if (!String.IsNullOrEmpty(App.UserLocation))
                {
                    // "Austin,TX,USA" gives city Austin, state TX and country USA. "Paris,France"
                    // gives city and state Paris and country France. "Tokyo" gives Tokyo for all
                    // three. Locations built by this class always have three parts.
                    var result = App.UserLocation.Split(',');
                    user.city = result[0].Trim();
                    user.state = result.Length > 2 ? result[1].Trim() : result[0].Trim();
                    user.country = result.Length > 2 ? result[2].Trim() : result.Length > 1 ? result[1].Trim() : result[0].Trim();
                }
                if (SessionManager.AccessToken != null)
                {
                    ResponseData<ServiceResponse<UpdateUserResponse>> updateUserResponseData =
                       await userService.UpdateUserInfo(App.ServerUrl + "/api/updateuser/", user);

                    if (updateUserResponseData.Success && updateUserResponseData.ResponseObject != null)
                    {
                        // Success here requires only a transport success and a non-null response
                        // object. The body's status code is not checked, unlike the notification
                        // update.
                        IsEmailSwitchActiveVisible = !IsEmailSwitchActiveVisible;
                        IsEmailSwitchInActiveVisible = !IsEmailSwitchInActiveVisible;
                        profileViewModel.IsDisplayEmailEnabled = isActive;
                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }

                }
                else
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }

            IsLoading = false;
        }

        /// <summary>
        /// Mirror of UpdateUserDisplayEmailSetting for the show-contact setting. It sends isActive
        /// as is_mobile_display together with the current email switch flag, and flips the contact
        /// switch pair on success.
        /// </summary>
        public async Task UpdateUserDisplayContactSetting(bool isActive)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                IsLoading = true;
                UserInfoUpdate user = new UserInfoUpdate();
                user.is_mobile_display = isActive;
                // The current email switch flag is sent so that the email setting is kept as it
                // was.
                user.is_email_display = IsEmailSwitchActiveVisible;

                if (!String.IsNullOrEmpty(App.UserLocation))
                {
                    var result = App.UserLocation.Split(',');
                    user.city = result[0].Trim();
                    user.state = result.Length > 2 ? result[1].Trim() : result[0].Trim();
                    user.country = result.Length > 2 ? result[2].Trim() : result.Length > 1 ? result[1].Trim() : result[0].Trim();
                }
                if (SessionManager.AccessToken != null)
                {
                    ResponseData<ServiceResponse<UpdateUserResponse>> updateUserResponseData =
                       await userService.UpdateUserInfo(App.ServerUrl + "/api/updateuser/", user);

                    if (updateUserResponseData.Success && updateUserResponseData.ResponseObject != null)
                    {
                        IsContactSwitchActiveVisible = !IsContactSwitchActiveVisible;
                        IsContactSwitchInActiveVisible = !IsContactSwitchInActiveVisible;
                        profileViewModel.IsDisplayContactEnabled = isActive;
                        IsLoading = false;
                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }

                }
                else
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
            }

            IsLoading = false;
        }


        /// <summary>
        /// Ensures a token exists, then GETs /api/app-config/ with a bearer header. A reply with
        /// status 200 and a body is stored in App.AWSCurrentDetails before AutoLogin starts. A
        /// failed HTTP status or an exception shows the generic alert, and AutoLogin is not
        /// reached.
        /// </summary>
        public async Task GetAWSDetails()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            try
            {
                IsLoading = true;
                var result = await GetAccessToken();
                if (string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    return;
                }
                HttpClient httpClient = new HttpClient();

                // iOS uses the default HttpClient handler. Other platforms use the
                // NativeMessageHandler from ModernHttpClient.
                if(Device.OS == TargetPlatform.iOS)
                {
                    httpClient = new HttpClient();
                }
                else
                {
                    httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler());
                }

                // Replies larger than 256000 bytes make GetAsync throw, and that ends in the
                // catch's alert.
                httpClient.MaxResponseContentBufferSize = 256000;
                var uri = new Uri(string.Format("{0}{1}", App.ServerUrl, "/api/app-config/"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SessionManager.AccessToken);
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                if (response != null && response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    AwsDetail awsDetail = JsonConvert.DeserializeObject<AwsDetail>(content);
                    if (awsDetail != null && awsDetail.status == 200 && awsDetail.response != null)
                    {
                        App.AWSCurrentDetails = awsDetail;
                        // AutoLogin is async void and is not awaited. This method therefore
                        // finishes, and sets IsLoading to false below, as soon as AutoLogin
                        // reaches its first await.
                        AutoLogin();
                    }
                }
                else
                {
                    IsLoading = false;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                
            }
            catch (Exception ex)
            {
                IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }

            IsLoading = false;
        }

        /// <summary>
        /// Used for the password-reset code. It needs the userId stored by ForgotPassword and an
        /// existing access token, and returns quietly if the token is missing. On an HTTP success
        /// whose body status is 200, it opens ResetPasswordPage for that user. An HTTP success with
        /// any other body status shows nothing.
        /// </summary>
        public async void VerifyUser(string otp)
        {
            try
            {
                VerifyingUser verifyingUser;
                // The typed code goes to the server, which checks it against the one it emailed.
                if (!string.IsNullOrEmpty(otp))
                {
                    verifyingUser = new VerifyingUser();
                    verifyingUser.token = otp;
                    // The code is sent as typed, untrimmed, together with the user id from
                    // ForgotPassword. If ForgotPassword never succeeded on this instance, userId
                    // is 0.
                    verifyingUser.user = userId;

                    if (string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        IsLoading = false;
                        return;
                    }
                    HttpClient httpClient = new HttpClient();
                    var uri = new Uri(string.Format("{0}", App.ServerUrl + "/api/verifytoken/"));
                    try
                    {
                        var content = new StringContent(JsonConvert.SerializeObject(verifyingUser), System.Text.Encoding.UTF8, "application/json");
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SessionManager.AccessToken);
                        HttpResponseMessage response = await httpClient.PutAsync(uri, content);
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            string getContent = await response.Content.ReadAsStringAsync();
                            VerifyUserResponse verifyRes = JsonConvert.DeserializeObject<VerifyUserResponse>(getContent);
                            if (verifyRes.status == 200)
                            {
                                await Navigation.PushModalAsync(new ResetPasswordPage(userId));
                            }
                        }
                        else
                        {
                            // Any non-success HTTP status is reported as a wrong code.
                            await App.Instance.Alert("Incorrect OTP", "Alert", "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during the request or while reading the reply is reported
                        // as an expired code.
                        await App.Instance.Alert("OTP expired, try again with resend OTP.", "Alert", "OK");
                    }
                    IsLoading = false;
                }
                else
                {
                    await App.Instance.Alert("Incorrect OTP", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
