/*
 * Lets the user pick an event's start and end date and time, keeping the values in the
 * CreateEventViewModel that is also the page's binding context. The constructor stores the four
 * values as they were on opening, limits both date pickers to today through 90 days ahead, and
 * wires the picker handlers. Each handler ignores its event arguments. It reads the current value
 * back from the view model, writes it into a display label and sets the matching is…Selected flag.
 * OnAppearing calls the same handlers directly so the labels are filled before any pick, and
 * closing with the cross restores the stored values.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class EditEventDateTimePage : BaseContentPage
    {
        /// <summary>
        /// The handlers read the picked values from here rather than from the pickers or their
        /// event arguments.
        /// </summary>
        readonly CreateEventViewModel createEventViewModel;
        // The dates and times on opening, put back when the page is closed without Set.
        readonly DateTime openedFromDate, openedToDate;
        readonly TimeSpan openedFromTime, openedToTime;

        public EditEventDateTimePage()
        {
            InitializeComponent();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;
            openedFromDate = createEventViewModel.EventFromDate;
            openedFromTime = createEventViewModel.EventFromTime;
            openedToDate = createEventViewModel.EventToDate;
            openedToTime = createEventViewModel.EventToTime;
            // The minimum is today at midnight, while the maximum keeps the current time of day,
            // 90 days on.
            dtPkrFromDate.MinimumDate = DateTime.Now.Date;
            dtPkrToDate.MinimumDate = DateTime.Now.Date;
            dtPkrFromDate.MaximumDate = DateTime.Now.AddDays(90);
            dtPkrToDate.MaximumDate = DateTime.Now.AddDays(90);
            // PropertyChanged fires for every picker property, so these two handlers filter on the
            // property name; the date pickers use DateSelected instead.
            timePkrFromTime.PropertyChanged += TimePkrFromTime_PropertyChanged;
            timePkrToTime.PropertyChanged += TimePkrToTime_PropertyChanged;
            dtPkrFromDate.DateSelected += FromDate_PropertyChanged;
            dtPkrToDate.DateSelected += ToDate_PropertyChanged;
            SetHeaders();
        }

        void SetHeaders()
        {
            // The heading reads as an update when the app's current active page is Profile, and as
            // a creation otherwise.
            lblHeader.Text = App.CurrentActivePageName == ActivePage.Profile ? "Update an Event" : "Create an Event";
        }

        protected override void OnAppearing()
        {
            // The handlers ignore the arguments built here, so each call redraws a label from the
            // view model and marks that field selected, even when the user has not picked anything
            // yet.
            FromDate_PropertyChanged(dtPkrFromDate, new DateChangedEventArgs(DateTime.Now, createEventViewModel.EventFromDate));

            ToDate_PropertyChanged(dtPkrToDate, new DateChangedEventArgs(DateTime.Now, createEventViewModel.EventToDate));

            // A bindable property raises no change when set to its current value, so the handler
            // is also called explicitly to make sure the label is drawn.
            timePkrFromTime.Time = createEventViewModel.EventFromTime;
            TimePkrFromTime_PropertyChanged(timePkrFromTime, new System.ComponentModel.PropertyChangedEventArgs("Time"));
            timePkrToTime.Time = createEventViewModel.EventToTime;
            TimePkrToTime_PropertyChanged(timePkrToTime, new System.ComponentModel.PropertyChangedEventArgs("Time"));
        }

        void Interests_Tapped(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ManageInterestPage("ManageEvents"));
        }

        void FromDate_Tapped(object sender, EventArgs e)
        {
            // This runs on the main thread. When the picker already has focus it is unfocused
            // first, so that Focus opens it again, and the other three tap handlers follow the
            // same pattern.
            Device.BeginInvokeOnMainThread(() =>
            {
                if(dtPkrFromDate.IsFocused)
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
                if(timePkrFromTime.IsFocused)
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

        void TimeFormat(TimeSpan Time, Label label)
        {
            // The TimeSpan's ticks become a time on the first day of year one, and only the time
            // part is formatted. For 13:05 the label reads "1:05 PM", and the invariant culture
            // keeps the AM/PM designator fixed.
            var date = new DateTime(Time.Ticks);
            label.Text = date.ToString("h:mm tt", CultureInfo.InvariantCulture);
        }

        void TimePkrFromTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property whose name contains "Time" passes, and the label is drawn from the view
            // model value, not from the sender.
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
                createEventViewModel.isStartTimeSelected = true;
            }
        }

        void TimePkrToTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventToTime, lblEndTime);
                createEventViewModel.isEndTimeSelected = true;
            }
        }

        void FromDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            lblSmall.TextColor = Color.FromHex("#5e6580");
            // This uses the current culture: an abbreviated month, a two-digit day, a comma with
            // no space, and the four-digit year.
            lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");
            createEventViewModel.isStartDateSelected = true;
        }

        void ToDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
            lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");
            createEventViewModel.isEndDateSelected = true;
        }

        void Cross_Tapped(object sender, EventArgs e)
        {
            // Only the four values are put back; the is…Selected flags stay true.
            createEventViewModel.EventFromDate = openedFromDate;
            createEventViewModel.EventFromTime = openedFromTime;
            createEventViewModel.EventToDate = openedToDate;
            createEventViewModel.EventToTime = openedToTime;
            Navigation.PopModalAsync();
        }
    }
}
