/*
 * View model behind two password forms: changing a password (old plus new) and resetting one (new
 * plus confirm for a given user). Both commands follow the same path: a shared tap guard, a
 * connectivity check, Validate, a request, then an alert and a page change based on the returned
 * status. A 401 from either request calls SignOutUser, which clears the stored session and returns
 * to StartPage. The three password properties are the data shared by validation, request building
 * and ClearFields.
 */
using System;
using System.Windows.Input;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using NSServiceManager;
using System.Net.Http;
using System.Net.Http.Headers;
using Plugin.Media;
using Plugin.Connectivity;

using IO.Swagger.Api;
using IO.Swagger.Client;
using IO.Swagger.Model;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace ValleRo
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        readonly IO.Swagger.Api.UserApi userApi;
        private string oldPassword;
        private string password;
        private string confirmPassword;
        readonly IUserService userService;





        /// <summary>
        /// Each setter raises OnPropertyChanged with the property's name, so bound inputs update,
        /// including when ClearFields empties them.
        /// </summary>
        public string OldPassword
        {

            get { return oldPassword; }
            set
            {
                oldPassword = value;
                OnPropertyChanged("OldPassword");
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


        public ICommand Submit_Click { private set; get; }
        public ICommand ChangePassword_Click { private set; get; }


        /// <summary>
        /// Guard shared by both commands: set to 1 when a request starts and back to 0 when it
        /// ends, so a second tap during a running request returns at once.
        /// </summary>
        int _tapCount = 0;
        /// <summary>
        /// Not assigned in this class; whatever value it holds is sent as the user field of the
        /// reset request.
        /// </summary>
        internal int userId;

        /// <summary>
        /// Binds the two commands to their handlers and creates the services the handlers call.
        /// </summary>
        public ResetPasswordViewModel()
        {
			 
            ChangePassword_Click = new Command(ChangePassword);
            Submit_Click = new Command(ResetPassword);
            userService = new UserService();
			userApi = new IO.Swagger.Api.UserApi();
        }


		/// <summary>
        /// Gets the reset password data
        /// </summary>
		/// <returns>data in ResetPasswordUser</returns>
        private ResetPasswordUser GetData()
        {
            // Builds the reset request body from the current properties; OldPassword is not part
            // of it.
            return new ResetPasswordUser()
            {
                
                password = this.Password,
                confirm_password = this.ConfirmPassword,
                user=this.userId
            };
        }

		/// <summary>
        /// Checks somestring is alpha numeric
        /// </summary>
		/// <returns>true if alpha numeric else false</returns>
        private bool CheckAplhaNumeric(string data)
        {
            // Passes only if at least one letter and at least one digit appear; other characters
            // are allowed. "abc123" and "abc12!" pass, "abcdef" fails, and an empty string fails
            // because neither flag is set.
            bool letters = false;
            bool number = false;
            foreach (char c in data)
            {
                if (char.IsDigit(c))
                {
                    number = true;
                }
                if (char.IsLetter(c))
                {
                    letters = true;
                }
            }

            return letters && number;
        }


        /// <summary>
        /// Validates the old password (when changing), the password and the confirm password.
        /// </summary>
        /// <param name="CheckChangePassword">Whether the old password is checked too.</param>
        /// <returns>value indicates success/fail</returns>
        private bool Validate(bool CheckChangePassword)
        {
            // Returns on the first failed rule with its own alert. The one exception is an empty
            // Password, which is only flagged and reported after the other checks.
            bool isSuccess = true;
            bool allFieldsFilled = true;

            if (CheckChangePassword)
            {
                // Old-password rules run only for a password change. Accepted lengths are 6
                // through 15: five characters fail, fifteen pass.
                if (string.IsNullOrEmpty(OldPassword))
                {
                    App.Instance.Alert("All fields are required", "Message", "OK");
                    return false;
                }
                else if (OldPassword.Length < 6 || OldPassword.Length > 15)
                {
                    App.Instance.Alert("Password should be atleast 6 and less than 15 characters", "Message", "OK");
                    return false;
                }
                else if (!CheckAplhaNumeric(OldPassword))
                {
                    App.Instance.Alert("Password should be alphanumeric", "Message", "OK");
                    return false;
                }
            }


			// An empty Password skips the length, alphanumeric and match checks and is reported
			// once below as "All fields are required".
			if (string.IsNullOrEmpty(Password))
			{
				isSuccess = false;
				allFieldsFilled = false;
			}
			else
			{
				if (Password.Length < 6 || password.Length > 15)
				{
					App.Instance.Alert("Password should be atleast 6 and less than 15 characters", "Message", "OK");
					return false;
				}
				else if (!CheckAplhaNumeric(Password))
				{
					App.Instance.Alert("Password should be alphanumeric", "Message", "OK");
					return false;
				}
				else if (!Password.Equals(ConfirmPassword))
				{
					App.Instance.Alert("Password and Confirm Password does not match", "Message", "OK");
					return false;
				}
			}

            

            if (!allFieldsFilled)
            {
                App.Instance.Alert("All fields are required", "Message", "OK");
            }

            return isSuccess;
        }



		/// <summary>
        /// Changepassword method  
        /// </summary>
        async void ChangePassword()
        {
			try
			{
				// Returning here skips the reset block below, so the guard stays held by the call
				// already running.
				if (_tapCount >= 1)
		                    return;
		                _tapCount = 1;

				// When offline, no validation or request takes place; only an alert is shown.
				if (!CrossConnectivity.Current.IsConnected)
		                {
		                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
		                }
				else
				{
					if (Validate(true))
					{
						IsLoading = true;

						// No request is sent without an access token, but the fields are still
						// cleared below.
						if (!string.IsNullOrEmpty(SessionManager.AccessToken))
						{
							IsLoading = true;

							// The constructor takes 31 arguments, all passed as null. Only the old
							// and new password are set afterwards.
							var bodyData = new Bodydata(null, null, null, null, null, null, null, null,
														null, null, null, null, null, null, null, null,
														null, null, null, null, null, null, null, null,
														null, null, null, null, null, null, null);

							bodyData.Oldpassword = this.OldPassword;
							bodyData.Newpassword = this.Password;

							var response = await new MainServices().Put<ResponseWrapper>("/api/password_change/", bodyData);

							// Status 200 confirms the change and closes the modal page. A 401
							// signs out without awaiting it. Any other status, or a null response,
							// shows the old-password message.
							if (response != null && response.Status == 200)
							{
                                await App.Instance.Alert("Password has been updated", "Alert", "OK");
								await Navigation.PopModalAsync();

							}
							else if (response != null && response.Status == 401)
							{
								SignOutUser();
                                IsLoading = false;
							}

							else
							{
                                await App.Instance.Alert("Old password does not match", "Alert", "OK");
							}

							response = null;

						}

						// Runs after every attempt that passed validation, whatever the outcome,
						// so the user retypes all fields.
						ClearFields();
					}
				}
			}
			catch (Exception ex)
            {
                // Any exception in the flow ends here with a generic alert.
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
			{
				// This block follows the try/catch, so it runs after both normal completion and a
				// caught exception. It frees the guard and hides the loader.
				_tapCount = 0;

				IsLoading = false;

			}
        }


        /// <summary>
        /// Resetpassword method  
        /// </summary>
        async void ResetPassword()
        {
	        try
	        {
		        if (_tapCount >= 1)
			        return;
		        _tapCount = 1;

		        if (!CrossConnectivity.Current.IsConnected)
		        {
			        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
		        }
		        else
		        {
			        if (Validate(false))
			        {
				        IsLoading = true;

				        // The token check below reads SessionManager.AccessToken after
				        // GetAccessToken has completed.
				        await GetAccessToken();

				        if (!string.IsNullOrEmpty(SessionManager.AccessToken))
				        {
					        IsLoading = true;

					        // The full URL is built from App.ServerUrl, and the body comes from
					        // GetData.
					        var response = await userService.ResetPasswordservice(App.ServerUrl + "/api/resetpassword/", GetData());



					        // Status 200 means success, 111 is reported as a failed alphanumeric
					        // rule, and 401 signs out. Everything else, including an unsuccessful
					        // response, gets the generic alert.
					        if (response.Success && response.ResponseObject.StatusCode == 200)
					        {

						        await App.Instance.Alert("Password Reset Successfully", "Alert", "OK");

						        // Replacing MainPage with a new NavigationPage rooted at StartPage
						        // leaves the reset screen and its navigation stack behind.
						        Application.Current.MainPage = new NavigationPage(new StartPage());

						        IsLoading = false;
					        }
					        else if (response.Success && response.ResponseObject.StatusCode == 111)
					        {
						        await App.Instance.Alert("Password should be alphanumeric", "Alert", "OK");
						        IsLoading = false;
					        }
					        else if (response != null && response.Success && response.ResponseObject.StatusCode == 401)
					        {
						        SignOutUser();
						        IsLoading = false;
					        }
					        else
					        {
						        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
						        IsLoading = false;
					        }

					        response = null;
				        }

				        ClearFields();
			        }

		        }
	        }
	        catch (Exception ex)
	        {
		        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
		        IsLoading = false;

	        }

	        // Reached after both the try and the catch, so the guard and loader are reset unless
	        // the early return above was taken.
	        _tapCount = 0;

	        IsLoading = false;
        }
		/// <summary>
        /// clears the textboxes
        /// </summary>
		
        private void ClearFields()
        {
            OldPassword = String.Empty;
            Password = String.Empty;
            ConfirmPassword = String.Empty;
        }



		/// <summary>
        /// signs the user out
        /// </summary>
		

		
        public async void SignOutUser()
        {
            // Public so both command handlers can call it when the server answers 401.
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                }
                else
                {

                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        IsLoading = true;

                        // The response is not inspected; the local session below is cleared
                        // whatever the server answered.
                        var response = await userService.SignOutService(App.ServerUrl + "/api/signout/");





                        {
                            // Empties the stored token under the "CustomUserAccessToken" key and
                            // resets the session's name, id and free time.
                            Settings.AppSettings.AddOrUpdateValue("CustomUserAccessToken", string.Empty);
                            SessionManager.UserName = string.Empty;
                            SessionManager.UserId = 0;
                            SessionManager.UserFreeTime = null;
							                            

                            // Returns the app to StartPage as a new navigation root.
                            Application.Current.MainPage = new NavigationPage(new StartPage());

                            IsLoading = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here leaves the stored token and session values as they were.
                IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
    }
}
