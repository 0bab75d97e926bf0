/*
 * Shows a read-only detail view of a cancelled event. The constructor binds the page to the view
 * model resolved from ServiceContainer, stores the tapped id on it and starts GetEventData, which
 * asks the view model for the cancelled-event detail. GetEventData then copies each returned entry
 * into the labels and into view-model fields such as the dates, name and location. Back replaces
 * the app's root page instead of popping this page.
 */
using ValleRo.Constants;
using System;

using Xamarin.Forms;

namespace ValleRo
{
    public partial class CancelledEventDetailPage : BaseContentPage
    {
        private readonly CreateEventViewModel createEventViewModel;
        public CancelledEventDetailPage(int id)
        {
            InitializeComponent();

            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;
            // Set before GetEventData is called, and the id reaches the load only through the view
            // model.
            createEventViewModel.TappedEventId = id;
            App.EventFromCalendarId = string.Empty;
            // This is async void and not awaited, so the constructor returns at once and the
            // labels fill in when the load completes.
            GetEventData();
            this.lblEventName.WidthRequest = App.ScreenWidth * 0.60;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            // To clear required flags
            createEventViewModel.ClearFields();
            // Replacing MainPage with a fresh NavigationPage discards the whole stack, including
            // any modal pages that led here, rather than returning to the previous page.
            Application.Current.MainPage = new NavigationPage(new MainPage());
        }

        #region Private Methods

        /// <summary>
        /// Every failure ends with the same alert after loading is switched off: a false result, an
        /// empty list, or any exception, including a date that DateTime.Parse cannot read.
        /// </summary>
        private async void GetEventData()
        {
            try
            {
                createEventViewModel.IsLoading = true;

                if(await createEventViewModel.GetCancelledEventDetail())
                {         
                    if(createEventViewModel.EventDetailList.Count > 0)
                    {
                        // If several entries come back, each one overwrites the same labels and
                        // fields, so the last entry is what remains shown.
                        foreach (EventDetailResponse getEventDetail in createEventViewModel.EventDetailList)
                        {
                            lblOrganizer.Text = !string.IsNullOrEmpty(getEventDetail.organizer) ? getEventDetail.organizer : string.Empty;

                            string location = !string.IsNullOrEmpty(getEventDetail.event_location) ? getEventDetail.event_location : string.Empty;
                            lblAddress.Text = createEventViewModel.eventLocationData = location;

                            // Date and time strings are joined with a space before parsing.
                            // ToLocalTime treats an Unspecified-kind value as UTC and converts it
                            // to device time.
                            createEventViewModel.eventStartDate = DateTime.Parse(getEventDetail.start_date + " " + getEventDetail.start_time).ToLocalTime();
                            createEventViewModel.eventEndDate = DateTime.Parse(getEventDetail.end_date + " " + getEventDetail.end_time).ToLocalTime();
                            createEventViewModel.eventDescription = getEventDetail.description;
                            createEventViewModel.eventId = getEventDetail.id.ToString(); 
                            createEventViewModel.eventName = getEventDetail.name;

                            lblEventName.Text = (!string.IsNullOrEmpty(getEventDetail.name)) ? getEventDetail.name : string.Empty;
                            // When no image name is given, the bundled default image is used
                            // instead of building a source with PageHelper.
                            eventImage.Source = (!string.IsNullOrEmpty(getEventDetail.image)) ? PageHelper.GetEventImage(getEventDetail.image) : "eventDefaultImage.png";

                            if (!string.IsNullOrEmpty(getEventDetail.start_date) && !string.IsNullOrEmpty(getEventDetail.start_time) && 
                                !string.IsNullOrEmpty(getEventDetail.end_date) && !string.IsNullOrEmpty(getEventDetail.end_time))
                            {
                                SetEventDate(getEventDetail.start_date, getEventDetail.start_time, getEventDetail.end_date, getEventDetail.end_time);
                            }
                            lblDetails.Text = !string.IsNullOrEmpty(getEventDetail.description) ? getEventDetail.description : string.Empty;
                            lblReasonToCancel.Text = !string.IsNullOrEmpty(getEventDetail.comment) ? getEventDetail.comment : string.Empty;
                        }
                        createEventViewModel.IsLoading = false;
                    }
                    else
                    {
                        createEventViewModel.IsLoading = false;
                        await App.Instance.Alert("No details found for this event.", "Message", "OK");
                    }
                }
                else
                {
                    createEventViewModel.IsLoading = false;
                    await App.Instance.Alert("No details found for this event.", "Message", "OK");
                }
            }
            catch (Exception)
            {
                createEventViewModel.IsLoading = false;
                await App.Instance.Alert("No details found for this event.", "Message", "OK");
                return;
            }
        }

        /// <summary>
        /// Parses the four strings the same way as GetEventData, then writes one range text into
        /// lblEventDate.
        /// </summary>
        private void SetEventDate(string startDate, string startTime, string endDate, string endTime)
        {
            DateTime dtStartDate = (DateTime.Parse(startDate + " " + startTime)).ToLocalTime();
            DateTime dtEndDate = (DateTime.Parse(endDate + " " + endTime)).ToLocalTime();

            // Each end is written as weekday and month abbreviations, two spaces, a two-digit day,
            // then a 12-hour time with AM or PM, all upper-cased and joined by " - ".
            lblEventDate.Text = dtStartDate.Date.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + dtStartDate.ToString("h:mm tt").ToUpperInvariant() + " - " +
                    dtEndDate.Date.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + dtEndDate.ToString("h:mm tt").ToUpperInvariant();
        }

        #endregion
    }
}
