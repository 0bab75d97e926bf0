/*
 * Shows one event's details in a modal page and lets the user like, comment on and change
 * attendance for it. The page binds to a CreateEventViewModel taken from ServiceContainer, and
 * page and view model share the event's state in both directions: the view model fetches the event
 * list, and the page copies those values into labels and back into view model fields. On each
 * appearance OnAppearing loads the calendar, then GetEventData fills the labels, attendee grid,
 * likes and going button, and then the page fills the latest-comment block and the RSVP alert. The
 * navigation, comment and attendance handlers share one tapCount guard, so while one of them is
 * awaiting, taps on any of them are ignored.
 */
using IO.Swagger.Model;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace ValleRo
{
    public partial class EventDetailPage : BaseContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and also used as the BindingContext, so properties set
        /// on it here (IsLoading, icon visibility, EventLikes) reach the XAML through bindings.
        /// </summary>
        private readonly CreateEventViewModel createEventViewModel;
        private Calendar _calendar;
        private CalendarEvent _event;
        /// <summary>
        /// Re-entry guard shared by SeeAll_Tapped_Comments, SeeAll_Tapped, PostCommentClick and
        /// GoignNotGoing_Clicked: it is 1 while one of them runs, and every exit path sets it back
        /// to 0.
        /// </summary>
        private int tapCount;
        private string userName;
        private string eventId;
        /// <summary>
        /// The id goes to the view model as TappedEventId before any load; GetEventDetail runs
        /// later, from OnAppearing. The event name label gets 60% of the screen width, e.g. 216
        /// units on a 360-unit-wide screen.
        /// </summary>
        public EventDetailPage(int id)
        {
            InitializeComponent();
            this.createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = this.createEventViewModel;
            createEventViewModel.TappedEventId = id;
            App.EventFromCalendarId = string.Empty;
            this.lblEventName.WidthRequest = App.ScreenWidth * 0.6;
            createEventViewModel.IsCalendarPermissionAsked = false;
        }

        bool rsvpAlertShown;
        private int userIndex;

        /// <summary>
        /// Runs on every appearance, including a return from the comment or user listing modals, so
        /// the whole page is reloaded from the server each time.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // GetEventData must complete before the loop below, because that loop reads the
                // EventDetailList it fills.
                await this.createEventViewModel.GetCalendar();
                await GetEventData();


               // When the list has more than one entry, each one overwrites the comment block, so
               // the last entry decides what stays on screen.
               foreach (EventDetailResponse eventDetail in this.createEventViewModel.EventDetailList)
               {
                    if (eventDetail != null)
                    {
                        // When the event's user field equals the signed-in user id, the going
                        // button is hidden; a later entry never sets it back to visible.
                        if (eventDetail.user == SessionManager.UserId)
                        {
                            this.createEventViewModel.IsGoingButtonVisible = false;
                        }
                    }

                    // Only the first comment, comments[0], is shown here; the full list is left to
                    // CommentListingPage.
                    if (eventDetail.comments != null && eventDetail.comments.Count > 0)
                    {
                        this.stackComments.IsVisible = true;
                        this.boxPostComment.IsVisible = true;
                        this.lblCommentText.Text = !string.IsNullOrEmpty(eventDetail.comments[0].comment_text) ? eventDetail.comments[0].comment_text : string.Empty;
                        this.lblCommentDate.Text = !string.IsNullOrEmpty(eventDetail.comments[0].create_date) ? Convert.ToDateTime(eventDetail.comments[0].create_date).ToString("MMM dd, yyyy") : string.Empty;
                        string lastName = !string.IsNullOrEmpty(eventDetail.comments[0].user_info.lastname) ? eventDetail.comments[0].user_info.lastname : string.Empty;
                        this.lblCommenterName.Text = !string.IsNullOrEmpty(eventDetail.comments[0].user_info.firstname) ? eventDetail.comments[0].user_info.firstname + " " + lastName : string.Empty;
                        this.commenteeImage.Source = !string.IsNullOrEmpty(eventDetail.comments[0].user_info.image) ? PageHelper.GetUserImage(eventDetail.comments[0].user_info.image) : "defaultProfileImage.png";
                    }
                    else
                    {
                        this.stackComments.IsVisible = false;
                        this.boxPostComment.IsVisible = false;
                    }
                }


                // rsvpAlertShown makes the RSVP alert show at most once per page instance, even
                // though OnAppearing repeats. It is only set once RsvpLimitReached has a value, so
                // the check is repeated until one arrives.
                if (!rsvpAlertShown)
                {
                    if (!string.IsNullOrEmpty(createEventViewModel.RsvpLimitReached))
                    {
                        rsvpAlertShown = !rsvpAlertShown;

                        // A value of exactly "Yes" means the event is full; any other non-empty
                        // value is treated as the RSVP close date having passed.
                        if (createEventViewModel.RsvpLimitReached.Equals("Yes"))
                        {
                            App.Instance.Alert("The Event is at full capacity", "Message", "OK");
                        }
                        else
                        {
                            App.Instance.Alert("The last date to RSVP to the event has passed", "Message", "OK");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during load, including a date that fails to parse in the comment
                // block, shows an error; the user stays signed in.
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
         
        /// <summary>
        /// Copies the fetched event into labels and into view model fields. Any exception inside,
        /// for example a date string that DateTime.Parse rejects, is caught here and shows "No
        /// details found", so OnAppearing's own catch never sees it.
        /// </summary>
        private async Task GetEventData()
        {
            try
            {
                this.createEventViewModel.IsLoading = true;
                // GetEventDetail returns false for a failed fetch; an empty list after a true
                // result is handled the same way by the else branch.
                bool result = await this.createEventViewModel.GetEventDetail();
                
                if (result == true && this.createEventViewModel.EventDetailList.Count > 0)
                {
                    // Every entry overwrites the same labels and view model fields, so with
                    // several entries the last one wins.
                    foreach (var item in this.createEventViewModel.EventDetailList)
                    {
                        this.lblOrganizer.Text = !string.IsNullOrEmpty(item.organizer) ? item.organizer : string.Empty;
                        string eventLocationInfo = !string.IsNullOrEmpty(item.event_location) ? item.event_location : string.Empty;
                        // The chained assignment stores the location in the view model and shows
                        // it in the label in one step.
                        this.lblAddress.Text = this.createEventViewModel.eventLocationData = eventLocationInfo;
                        this.lblGoing.Text = item.users_count.ToString();
                        // Date and time strings are joined with a space and parsed as one value,
                        // then converted with ToLocalTime; an empty part makes Parse throw, which
                        // sends the method to its catch block.
                        this.createEventViewModel.eventStartDate = System.DateTime.Parse(item.start_date + " " + item.start_time).ToLocalTime();
                        this.createEventViewModel.eventEndDate = System.DateTime.Parse(item.end_date + " " + item.end_time).ToLocalTime();
                        this.createEventViewModel.eventDescription = item.description;
                        this.createEventViewModel.eventId = item.id.ToString();
                        this.createEventViewModel.eventName = item.name;
                        this.createEventViewModel.membersCountGoingEvent = item.users_count;
                        this.createEventViewModel.rsvpLimitNumber = item.rsvp_limit;

                        this.lblEventName.Text = !string.IsNullOrEmpty(item.name) ? item.name : string.Empty;
                        this.eventImage.Source = !string.IsNullOrEmpty(item.image) ? PageHelper.GetEventImage(item.image) : "eventDefaultImage.png";
                        this.ProfileImage.Source = !string.IsNullOrEmpty(this.createEventViewModel.UserImage) ? PageHelper.GetUserImage(this.createEventViewModel.UserImage) : "defaultProfileImage.png";

                        if (!string.IsNullOrEmpty(item.start_date) && !string.IsNullOrEmpty(item.start_time) && !string.IsNullOrEmpty(item.end_date) && !string.IsNullOrEmpty(item.end_time))
                        {
                            this.SetEventDate(item.start_date, item.start_time, item.end_date, item.end_time);
                        }

                        this.lblRsvp.Text = item.rsvp_limit.ToString();
                        // The close date is shown with full weekday and month names; an empty
                        // value leaves the label blank.
                        this.lblRsvpCloseDate.Text = string.IsNullOrEmpty(item.rsvp_close_date) ? string.Empty : Convert.ToDateTime(item.rsvp_close_date).ToString("dddd, MMMM dd, yyyy");
                        this.lblDetails.Text = !string.IsNullOrEmpty(item.description) ? item.description : string.Empty;

                        this.SetLikesCount(item.likes_count, item.is_like);

                        //Display activities
                        string strActivities = string.Empty;
                        // Each title is followed by ", ", so titles "Hike" and "Swim" build "Hike,
                        // Swim, ". TrimEnd(' ') then leaves "Hike, Swim," and TrimEnd(',') leaves
                        // "Hike, Swim".
                        if (item.activities != null && item.activities.Count > 0)
                        {
                            foreach (var itemActivity in item.activities)
                            {
                                strActivities = strActivities + itemActivity.activity.title + ", ";
                            }

                            if (strActivities != string.Empty)
                            {
                                strActivities = strActivities.TrimEnd(' ').TrimEnd(',');
                            }
                        }
                        this.lblInterests.Text = strActivities;

                        this.lblGoingUsers.Text = item.users_count.ToString() + " Going";

                        if (item.users != null && item.users.Count > 0)
                        {
                            this.gridUsers.IsVisible = true;
                            // Clearing first keeps repeated loads (every OnAppearing and every
                            // going/not-going tap) from stacking duplicate attendee cells.
                            this.gridUsers.Children.Clear();
                            this.lblNoUserYet.IsVisible = false;

                            // The index becomes the grid column, so attendee i goes in column i of
                            // row 1.
                            for (int i = 0; i < item.users.Count; i++)
                            {
                                this.BuildUserUI(i, item.users[i]);
                            }
                        }
                        else
                        {
                            // The grid is only hidden here, not cleared, so cells from an earlier
                            // load stay in it but are not shown.
                            this.gridUsers.IsVisible = false;
                            this.lblNoUserYet.IsVisible = true;
                        }

                        // Runs once for each entry, after the labels, so the going button reflects
                        // that entry's rsvp_check, is_going and is_going_notgoing flags.
                        await this.createEventViewModel.SetEventGoingButton(item.rsvp_check, item.is_going, item.is_going_notgoing);

                    }
                    // IsLoading is reset on all three exits (success, no data, exception) so the
                    // busy indicator never stays on.
                    this.createEventViewModel.IsLoading = false;
                }
                else
                {
                    this.createEventViewModel.IsLoading = false;
                    await App.Instance.Alert("No details found for this event.", "Message", "OK");
                }
            }
            catch (Exception ex)
            {
                // Parse or network failures land here and show the same message as an empty
                // result.
                this.createEventViewModel.IsLoading = false;
                await App.Instance.Alert("No details found for this event.", "Message", "OK");
            }
        }

        /// <summary>
        /// Builds one attendee cell: a 50x50 circular photo, falling back to the default image when
        /// none is set, above a name line and a "City, State" line. Both lines are cut with an
        /// ellipsis when too long, and the cell is placed at column i, row 1 of gridUsers.
        /// </summary>
        private void BuildUserUI(int i, UserEvents userEvents)
        {
            StackLayout gridParentUserInfo = new StackLayout { Orientation = StackOrientation.Vertical };
            gridParentUserInfo.HorizontalOptions = LayoutOptions.FillAndExpand;
            gridParentUserInfo.VerticalOptions = LayoutOptions.StartAndExpand;
            gridParentUserInfo.Spacing = 4;

            var attendeeImage = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Source = string.IsNullOrEmpty(userEvents.UserInfo.Image) ? "defaultProfileImage.png" : PageHelper.GetUserImage(userEvents.UserInfo.Image),
            };

            var name = new ExtendedLabel
            {
                FontFace = FontFace.NewYork1960,
                Text = userEvents.UserInfo.Firstname + " " + userEvents.UserInfo.Lastname,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 11,
                TextColor = Color.FromHex("#434343"),
            };

            var city = new ExtendedLabel
            {
                FontFace = FontFace.London1960,
                Text = userEvents.UserInfo.City + ", " + userEvents.UserInfo.State,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 10,
                TextColor = Color.FromHex("#707070"),
            };

            gridParentUserInfo.Children.Add(attendeeImage);
            gridParentUserInfo.Children.Add(name);
            gridParentUserInfo.Children.Add(city);
            gridUsers.Children.Add(gridParentUserInfo, i, 1);
        }

        /// <summary>
        /// Parses start and end the same way as GetEventData, then shows both as upper-case text of
        /// the form "SAT, MAR  05, 7:30 PM - SAT, MAR  05, 9:00 PM".
        /// </summary>
        private void SetEventDate(string startDate, string startTime, string endDate, string endTime)
        {
            DateTime dtEventStart = System.DateTime.Parse(startDate + " " + startTime).ToLocalTime();
            DateTime dtEventEnd = System.DateTime.Parse(endDate + " " + endTime).ToLocalTime();

            // The day format has two spaces between month and day, and the output is upper-cased
            // invariantly so that AM and PM and the abbreviations are all capitals.
            this.lblEventDate.Text = dtEventStart.Date.ToString("ddd, MMM  dd").ToUpperInvariant() + ", "
                         + dtEventStart.ToString("h:mm tt").ToUpperInvariant() + " - "
                         + Convert.ToDateTime(dtEventEnd.Date).ToString("ddd, MMM  dd").ToUpperInvariant() + ", "
                         + dtEventEnd.ToString("h:mm tt").ToUpperInvariant();
        }

        /// <summary>
        /// Sets the like icon and label state on the view model and keeps the raw count in
        /// numberLikes for later changes.
        /// </summary>
        private void SetLikesCount(int likesCount, bool isLike)
        {
            if (likesCount > 0)
            {
                if (isLike)
                {
                    this.createEventViewModel.IsLikeIconVisible = false;
                    this.createEventViewModel.IsLikedIconVisible = true;
                }
                else
                {
                    this.createEventViewModel.IsLikeIconVisible = true;
                    this.createEventViewModel.IsLikedIconVisible = false;
                }
                this.createEventViewModel.LabelLikeColor = Color.FromHex("#fff");

                // A count of 1 reads "1 like"; any higher count reads, for example, "3 likes".
                this.createEventViewModel.EventLikes = (likesCount > 0 && likesCount < 2) ? likesCount.ToString() + " like" : likesCount.ToString() + " likes";
            }
            else
            {
                // With zero likes EventLikes is not rewritten; its old text remains but is hidden
                // by the transparent label color.
                this.createEventViewModel.LabelLikeColor = Color.Transparent;
                this.createEventViewModel.IsLikeIconVisible = true;
                this.createEventViewModel.IsLikedIconVisible = false;
            }
            this.createEventViewModel.numberLikes = likesCount;
        }

        /// <summary>
        /// The view model fields are cleared before the modal page is popped.
        /// </summary>
        private void Back_Tapped(Object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            this.Navigation.PopModalAsync();
        }

        private async void SeeAll_Tapped_Comments(Object sender, EventArgs e)
        {
            // The busy indicator stays on only while the push runs, because PushModalAsync
            // completes once the new page is shown, not when it closes.
            if (tapCount < 1)
            {
                tapCount = 1;
                this.createEventViewModel.IsLoading = true;
                await this.Navigation.PushModalAsync(new CommentListingPage());
                this.createEventViewModel.IsLoading = false;
                tapCount = 0;
            }
        }

        private async void SeeAll_Tapped(Object sender, EventArgs e)
        {
            if (tapCount < 1)
            {
                tapCount = 1;
                await this.Navigation.PushModalAsync(new UserListingPage());
                tapCount = 0;
            }

        }

        /// <summary>
        /// Caps the comment at 200 characters by putting back the previous text. A paste that would
        /// make 205 characters is therefore dropped whole, and the event raised by that reset
        /// carries the old text, which is within the limit, so it stops there.
        /// </summary>
        private void Comment_Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                if (this.editorComment.Text.Length > 200)
                {
                    this.editorComment.Text = e.OldTextValue;
                }
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            // Replaces the whole navigation stack, this modal included, with a new MainPage opened
            // on its Create tab.
            Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Create));
        }

        /// <summary>
        /// Posting checks connectivity first, then rejects an empty comment; each early return
        /// resets tapCount so the button works again.
        /// </summary>
        private async void PostCommentClick(object sender, EventArgs e)
        {
            try
            {
                if (tapCount < 1)
                {
                    this.tapCount = 1;
                    //Show error
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        this.tapCount = 0;
                        return;
                    }

                    if (string.IsNullOrEmpty(editorComment.Text))
                    {
                        await App.Instance.Alert("Please enter your comment first", "Alert", "OK");
                        this.tapCount = 0;
                        return;
                    }

                    //Call web service
                    bool serviceResult = false;
                    // SetEventComment leaves the server's copy in commentResponse, which the
                    // success branch reads for the text and date.
                    serviceResult = await createEventViewModel.SetEventComment(editorComment.Text);

                    if (serviceResult)
                    {
                        // The success alert is awaited before the editor is cleared and the new
                        // comment is put in the latest-comment block, using the session user's
                        // name and image.
                        await App.Instance.Alert("Comment posted successfully", "Alert", "OK");
                        this.editorComment.Text = string.Empty;
                        this.stackComments.IsVisible = true;
                        this.boxPostComment.IsVisible = true;
                        this.lblCommentText.Text = createEventViewModel.commentResponse.comment_text;
                        this.lblCommenterName.Text = SessionManager.UserName;
                        this.commenteeImage.Source = !string.IsNullOrEmpty(createEventViewModel.UserImage) ? PageHelper.GetUserImage(createEventViewModel.UserImage) : "defaultProfileImage.png";
                       
                        // This date format has no space after the comma ("MMM dd,yyyy"), unlike
                        // the "MMM dd, yyyy" used for loaded comments in OnAppearing.
                        this.lblCommentDate.Text = Convert.ToDateTime(createEventViewModel.commentResponse.create_date).ToString("MMM dd,yyyy");
                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                    this.tapCount = 0;
                }
            }
            catch (Exception ex)
            {
                this.tapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }


        /// <summary>
        /// Sends the attendance change, then reloads the details so that the going count, attendee
        /// grid and going button show the new state. OnAppearing's comment block, going-button
        /// check and RSVP alert are not run again here.
        /// </summary>
        private async void GoignNotGoing_Clicked(object sender, EventArgs e)
        {
            if (tapCount < 1)
            {
                tapCount = 1;
                await this.createEventViewModel.EventAttendingConfirmation();
                await GetEventData();
                tapCount = 0;
            }
        }

    }
}
