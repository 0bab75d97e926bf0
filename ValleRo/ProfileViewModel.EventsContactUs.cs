/*
 * Loads paged event lists for the profile screen, sends the contact-us form and routes the delete
 * action for an organized item. GetMyEvents passes the view model's current page number and page
 * type to GetEvents. GetEvents picks one of four endpoints, appends each returned event to the
 * shared MyEventsList and reports whether any came back, and SetEventList then receives that flag.
 * ContactUsCommand validates the form fields, posts them and resets them on success; _tapCount
 * makes it ignore a second tap while a send is in flight. A 401 status from any request leads to
 * SignOut, and IsLoading is raised during network work and lowered when it ends.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ValleRo.Data.Repositories;
using IO.Swagger.Api;
using IO.Swagger.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        #region Methods

        /// <summary>
        /// Fetches one page of the list chosen by pageTypes and appends it to MyEventsList without
        /// clearing it, so successive pages accumulate. It returns true only when a 200 response
        /// carries at least one event; an empty page, another status, a null result or a missing
        /// access token all give false.
        /// </summary>
        public async Task<bool> GetEvents(int pageNo, string pageTypes)
        {
            // Every branch of the switch assigns ret before its break, so ret is always set when
            // the switch ends.
            bool ret;
            switch (pageTypes)
            {
                // The page number is appended to the query string, so pageNo 2 requests
                // "/api/upcomingevents/?page=2".
                case "MyEvents Upcoming":
                    // Without an access token no request is made and this case yields false.
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseArrayWrapper eventsResult = await new MainServices().Get<ResponseArrayWrapper>("/api/upcomingevents/?page=" + pageNo);
                        // All four conditions must hold, so a 200 response with an empty page
                        // still counts as false, which callers can read as no more items.
                        if (eventsResult != null && eventsResult.Status == 200 && eventsResult.Response != null && eventsResult.Response.Count > 0)
                        {
                            foreach (var item in eventsResult.Response)
                            {
                                MyEventsList.Add(item);
                            }
                            ret = true;
                        }
                        else
                        {
                            if (eventsResult != null)
                            {
                                // A 401 status signs the user out; any other failure only makes
                                // the method return false.
                                if (eventsResult.Status == 401)
                                {
                                    SignOut();
                                }
                            }
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    break;

                // Same flow as the upcoming case, against the past-events endpoint.
                case "MyEvents Past":
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseArrayWrapper eventsResult = await new MainServices().Get<ResponseArrayWrapper>("/api/passedevents/?page=" + pageNo);
                        if (eventsResult != null && eventsResult.Status == 200 && eventsResult.Response != null && eventsResult.Response.Count > 0)
                        {
                            foreach (var item in eventsResult.Response)
                            {
                                MyEventsList.Add(item);
                            }
                            ret = true;
                        }
                        else
                        {
                            if (eventsResult != null)
                            {
                                if (eventsResult.Status == 401)
                                {
                                    SignOut();
                                }
                            }
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    break;

                // Same flow again, against the RSVP upcoming endpoint.
                case "RSVPEvents Upcoming":
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseArrayWrapper eventsResult = await new MainServices().Get<ResponseArrayWrapper>("/api/rsvpupcomingevents/?page=" + pageNo);
                        if (eventsResult != null && eventsResult.Status == 200 && eventsResult.Response != null && eventsResult.Response.Count > 0)
                        {
                            foreach (var item in eventsResult.Response)
                            {
                                MyEventsList.Add(item);
                            }
                            ret = true;
                        }
                        else
                        {
                            if (eventsResult != null)
                            {
                                if (eventsResult.Status == 401)
                                {
                                    SignOut();
                                }
                            }
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    break;

                // Any pageTypes value not matched above, null included, reaches this case and
                // requests the RSVP past-events endpoint.
                default:
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        ResponseArrayWrapper eventsResult = await new MainServices().Get<ResponseArrayWrapper>("/api/rsvppassedevents/?page=" + pageNo);
                        if (eventsResult != null && eventsResult.Status == 200 && eventsResult.Response != null && eventsResult.Response.Count > 0)
                        {
                            foreach (var item in eventsResult.Response)
                            {
                                MyEventsList.Add(item);
                            }

                            ret = true;
                        }
                        else
                        {
                            if (eventsResult != null)
                            {
                                if (eventsResult.Status == 401)
                                {
                                    SignOut();
                                }
                            }
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }

                    break;
            }

            return ret;
        }

        /// <summary>
        /// Loads the current page of events and shows them.
        /// </summary>
        public async void GetMyEvents()
        {
            // Because the method is async void, exceptions cannot reach a caller, so they are
            // caught here; the catch lowers IsLoading and shows an alert.
            try
            {
                this.IsLoading = true;
                // Reads the pageNo and pageType fields, so they must be set before the call; the
                // result tells SetEventList whether this page added any events.
                bool ret = await this.GetEvents(this.pageNo, this.pageType);
                this.SetEventList(ret, MyEventsList, this.pageType);
                this.IsLoading = false;
            }
            catch (Exception)
            {
                this.IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// Contacts the us command.
        /// </summary>
        /// <returns>The us command.</returns>
        /// <param name="parameter">Parameter.</param>
        public async void ContactUsCommand(object parameter)
        {
            // _tapCount works as a busy flag. The method is async void, so without this check a
            // second tap during an awaited alert or post would start a second send. The flag is
            // set to 1 below and cleared at the end of the method.
            if (this._tapCount >= 1)
            {
                return;
            }

            this._tapCount = 1;
            // Connectivity is checked before any validation, so offline users get the connection
            // alert and no fields are checked.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // Checks run in order: empty email, email format, then message. Only the first
                    // failing check shows an alert.
                    if (string.IsNullOrEmpty(this.ContactUsEmail))
                    {
                        this._tapCount = 0;
                        await App.Instance.Alert("Please enter your email", "Alert", "OK");
                    }
                    else if (!Regex.IsMatch(this.ContactUsEmail.Trim(), "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase))
                    {
                        // The pattern is matched case-insensitively against the trimmed email. A
                        // mismatch shows this alert and sends nothing. The untrimmed
                        // ContactUsEmail is what gets posted when the check passes.
                        await App.Instance.Alert("Invalid email ID", "Alert", "OK");
                    }
                    else if (string.IsNullOrEmpty(this.ContactUsMessage) || this.ContactUsMessage.Equals("Message"))
                    {
                        // The text "Message" counts as empty because the field is reset to that
                        // placeholder after a successful send.
                        this._tapCount = 0;
                        await App.Instance.Alert("Please enter message", "Alert", "OK");
                    }
                    else
                    {
                        this.IsLoading = true;
                        // Every constructor argument is null; only Name, Email and Message are
                        // filled in afterwards. The name comes from SessionManager.UserName, not
                        // from ContactUsName.
                        Bodydata contactUs = new Bodydata(
                            null, null, null, null, null, null, null, null, null, null,
                            null, null, null, null, null, null, null, null, null, null,
                            null, null, null, null, null, null, null, null, null, null,
                            null);
                        contactUs.Name = SessionManager.UserName;
                        contactUs.Email = this.ContactUsEmail;
                        contactUs.Message = this.ContactUsMessage;
                        // Only a null token is rejected here, whereas GetEvents also treats an
                        // empty token as missing.
                        if (SessionManager.AccessToken != null)
                        {
                            ResponseWrapper response = await new MainServices().Post<ResponseWrapper>("/api/contactus/", contactUs);
                            // Success requires status 200 and a non-null Response.
                            if (response != null && response.Status == 200 && response.Response != null)
                            {
                                // The success alert is awaited, so the fields are cleared and the
                                // modal is popped only after the user dismisses it.
                                await App.Instance.Alert("Message sent successfully", "Success", "OK");
                                ContactUsName = string.Empty;
                                ContactUsEmail = string.Empty;
                                // Puts the placeholder back, which the validation above treats as
                                // no message.
                                ContactUsMessage = "Message";
                                this.IsLoading = false;
                                await this.Navigation.PopModalAsync();
                            }
                            else
                            {
                                if (response != null)
                                {
                                    // A 401 signs the user out without an alert; IsLoading is then
                                    // lowered at the end of the method.
                                    if (response.Status == 401)
                                    {
                                        SignOut();
                                    }
                                    else
                                    {
                                        this.IsLoading = false;
                                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                                    }
                                }
                                else
                                {
                                    this.IsLoading = false;
                                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                                }
                            }
                        }
                        else
                        {
                            // With no token, the generic alert is shown and no request is made.
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception from validation or posting lowers IsLoading, clears the busy
                    // flag and shows the generic alert.
                    this.IsLoading = false;
                    this._tapCount = 0;
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            else
            {
                this._tapCount = 0;
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
            }

            // These resets run after both branches of the connectivity check. They clear the
            // loading indicator and busy flag even on paths that did not clear them earlier, such
            // as the invalid-email alert.
            this.IsLoading = false;
            this._tapCount = 0;
        }

        /// <summary>
        /// Dispatches on pageTypeUser. Similar-interest groups are left at once, events switch the
        /// view to a cancellation-reason input, all-groups go to ConfirmToDeleteBtnClick, and any
        /// other value only lowers IsLoading.
        /// </summary>
        private async void DeleteMyOrganizedEventCommand()
        {
            switch (this.pageTypeUser)
            {
                case "SimilarGroup":
                    await this.LeaveSimilarInterestGroup();
                    break;

                case "Event":
                    // No request is made in this case. It hides the delete option and shows the
                    // reason-to-cancel input, cleared of any earlier text.
                    this.IsDeleteOptionVisible = false;
                    this.IsReasonToCancelVisible = true;
                    this.ReasonToCancelMessage = string.Empty;
                    break;

                case "AllGroup":
                    // Groups under "Other Groups" are only left, while any other group type is
                    // deleted; cancelgroup does either (the owner deletes, a member leaves).
                    if (this.groupType == "Other Groups")
                    {
                        await this.ConfirmToDeleteBtnClick();
                    }
                    else
                    {
                        await this.ConfirmToDeleteBtnClick();
                    }

                    break;

                // Unrecognised page types take no action beyond clearing the loading state.
                default:
                    this.IsLoading = false;
                    break;
            }
        }

        #endregion

        #region Declaration
        #endregion
    }
}
