/*
 * Lets the user pick an event's start and end dates and times, and shows each choice in its own
 * label. The constructor resolves the shared CreateEventViewModel from ServiceContainer, binds it,
 * and limits the pickers before SetValues clears the model and fills the labels. The *_Tapped
 * handlers open the hidden pickers. The change handlers then re-read the view model, not the
 * picker or event arguments, and set the matching selected flag. Interests_Tapped is separate: it
 * opens the interest page modally once network connectivity is confirmed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
    public partial class SelectEventDateViewCopy : ContentView
    {
        /// <summary>
        /// Re-entry guard for Interests_Tapped: 1 while an alert or navigation is pending,
        /// otherwise 0.
        /// </summary>
        int _tapCount;
        readonly CreateEventViewModel createEventViewModel;

        public SelectEventDateViewCopy()
        {
            InitializeComponent();

            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;

            // Dates can go from today up to 90 days ahead.
            dtPkrFromDate.MinimumDate = DateTime.Now.Date;
            dtPkrToDate.MinimumDate = DateTime.Now.Date;

            dtPkrFromDate.MaximumDate = DateTime.Now.AddDays(90);
            dtPkrToDate.MaximumDate = DateTime.Now.AddDays(90);

            // These initial times are set before the handlers below are subscribed, so they do not
            // mark start or end time as selected.
            timePkrToTime.Time = DateTime.Now.TimeOfDay;
            timePkrFromTime.Time = DateTime.Now.TimeOfDay;

            timePkrFromTime.PropertyChanged += TimePkrFromTime_PropertyChanged;

            timePkrToTime.PropertyChanged += TimePkrToTime_PropertyChanged;

            dtPkrFromDate.DateSelected += FromDate_PropertyChanged;

            dtPkrToDate.DateSelected += ToDate_PropertyChanged;
            // Runs after subscription, so its ClearFields resets any state from a previous use of
            // the shared view model.
            SetValues();
        }


        private void SetValues()
        {
            // Clearing comes first so every label below shows the reset values.
            createEventViewModel.ClearFields();

            // Start date 
            lblSmall.TextColor = Color.FromHex("#5e6580");
            lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");

            //END date
            lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
            lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");

            lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
            TimeFormat(createEventViewModel.EventToTime, lblEndTime);

            lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
            TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
        }


        async void Interests_Tapped(object sender, EventArgs e)
        {
            // A second tap while the first one is still awaiting is ignored. The count is reset
            // after the alert closes or the modal push finishes.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                }
                else
                {
                    await Navigation.PushModalAsync(new ManageInterestPage("ManageEvents"));
                    _tapCount = 0;
                }
            }
        }

        void FromDate_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first lets Focus open the picker again even when it already has
                // focus. The same pattern is used by the other three tap handlers.
                if (dtPkrFromDate.IsFocused)
                {
                    dtPkrFromDate.Unfocus();
                }
                dtPkrFromDate.Focus();
            });
        }

        void FromTime_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (timePkrFromTime.IsFocused)
                {
                    timePkrFromTime.Unfocus();
                }

                timePkrFromTime.Focus();
            });
        }

        void ToDate_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (dtPkrToDate.IsFocused)
                {
                    dtPkrToDate.Unfocus();
                }
                dtPkrToDate.Focus();
            });
        }

        void ToTime_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (timePkrToTime.IsFocused)
                {
                    timePkrToTime.Unfocus();
                }

                timePkrToTime.Focus();
            });
        }

        /// <summary>
        /// Converts a time of day into a 12-hour label. The TimeSpan's ticks become a DateTime on
        /// day one, so only the clock part is formatted. For example, 13:05 gives "1:05 PM" in
        /// invariant culture.
        /// </summary>
        private void TimeFormat(TimeSpan Time, Label label)
                {
                    var Date = new DateTime(Time.Ticks);
                    label.Text = Date.ToString("h:mm tt", CultureInfo.InvariantCulture);
                }

        private void TimePkrFromTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches "Time" and any other property name containing that text.
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
                createEventViewModel.isStartTimeSelected = true;
            }
        }

        private void TimePkrToTime_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventToTime, lblEndTime);
                createEventViewModel.isEndTimeSelected = true;
            }
        }


        private void FromDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            lblSmall.TextColor = Color.FromHex("#5e6580");
            // Formatted as abbreviated month, two-digit day, a comma, then four-digit year with no
            // space, in the current culture.
            lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");
            createEventViewModel.isStartDateSelected = true;

        }

        /// <summary>
        /// Mirrors FromDate_PropertyChanged for the end date and sets the end-date flag.
        /// </summary>
        private void ToDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
            lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");
            createEventViewModel.isEndDateSelected = true;
        }
    }
}
