/*
 * Lets the user pick a start and end date and time for an event, storing them in a
 * CreateEventViewModel from ServiceContainer that also serves as the page's binding context. The
 * constructor limits the date pickers, hooks the change handlers and clears the view model. It
 * then fills the fields either from the session's saved free-time slot, when App.IsSetFreeTime is
 * set, or from the cleared defaults. Tap handlers open the pickers, and each change handler
 * rereads the view model, rewrites the matching label, recolours its caption and sets the matching
 * is...Selected flag.
 */
using System;

using Xamarin.Forms;
using System.Linq;
using Xamarin.Forms.Xaml;
namespace ValleRo
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SelectEventDatePage : BaseContentPage
    {
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// Set on the first OnAppearing so that later appearances, such as returning from the modal
        /// interests page, do not reload the interests.
        /// </summary>
        bool _isFirstAppear;
        /// <summary>
        /// Guard for Interests_Tapped: it stays 1 while a push is awaited, so a double tap opens
        /// only one ManageInterestPage.
        /// </summary>
        int _tapCount = 0;
        string interest = string.Empty;
        public SelectEventDatePage()
        {
            InitializeComponent();
           
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;
            // Dates run from today's midnight to 90 days ahead, and the maximum keeps the current
            // time of day, e.g. at 15:30 the limit is 15:30 ninety days later.
            dtPkrFromDate.MinimumDate = DateTime.Now.Date;
            dtPkrToDate.MinimumDate = DateTime.Now.Date;
            dtPkrFromDate.MaximumDate = DateTime.Now.AddDays(90);
            dtPkrToDate.MaximumDate = DateTime.Now.AddDays(90);
            // Both times start at the current time of day; the handlers are subscribed only
            // afterwards, so these assignments do not run them.
            timePkrToTime.Time = DateTime.Now.TimeOfDay;
            timePkrFromTime.Time = DateTime.Now.TimeOfDay;
            timePkrFromTime.PropertyChanged += TimePkrFromTime_PropertyChanged;
            timePkrToTime.PropertyChanged += TimePkrToTime_PropertyChanged;
            dtPkrFromDate.DateSelected += FromDate_PropertyChanged;
            dtPkrToDate.DateSelected += ToDate_PropertyChanged;
            // Cleared before either prefill path, so the prefill starts from the view model's
            // cleared values.
            createEventViewModel.ClearFields();
            if(App.IsSetFreeTime)
            {
                SetValues();
            }
            else
            {
                SetDefault();
            }
        }

        /// <summary>
        /// Copies the saved slot into the view model, keeping only the date part of the two date
        /// strings and only the time of day of the two time strings, then fills the labels and
        /// marks all four values as selected. Convert.ToDateTime parses with the current culture
        /// and throws on an unparsable string; with no saved slot nothing changes.
        /// </summary>
        void SetValues()
        {
            if (SessionManager.UserFreeTime != null)
            {
                var freetime = SessionManager.UserFreeTime;

                createEventViewModel.EventFromDate = Convert.ToDateTime(freetime.start_date).Date;
                createEventViewModel.EventToDate = Convert.ToDateTime(freetime.end_date).Date;
                createEventViewModel.EventFromTime = Convert.ToDateTime(freetime.start_time).TimeOfDay;
                createEventViewModel.EventToTime = Convert.ToDateTime(freetime.end_time).TimeOfDay;

                lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");
                lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");
                TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
                TimeFormat(createEventViewModel.EventToTime, lblEndTime);

                lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
                lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
                lblSmall.TextColor = Color.FromHex("#5e6580");
                lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
                lblSmallInterests.TextColor = Color.FromHex("#5e6580");
                
                createEventViewModel.isStartTimeSelected = true;
                createEventViewModel.isEndTimeSelected = true;
                createEventViewModel.isStartDateSelected = true;
                createEventViewModel.isEndDateSelected = true;
            }
        }
        /// <summary>
        /// Shows the cleared view model's dates and times in the labels but, unlike SetValues, sets
        /// none of the is...Selected flags.
        /// </summary>
        void SetDefault()
        {
            createEventViewModel.ClearFields();

            lblSmall.TextColor = Color.FromHex("#5e6580");
            lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");

            lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
            lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");

            lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
            TimeFormat(createEventViewModel.EventToTime, lblEndTime);

            lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
            TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
        }

        /// <summary>
        /// Discards the entered values before dismissing the modal page.
        /// </summary>
        void Cross_Tapped(object sender, EventArgs e)
        {
            createEventViewModel.ClearFields();
            Navigation.PopModalAsync();
        }

        async void Interests_Tapped(object sender, EventArgs e)
        {
            if (_tapCount >= 1)
                return;
            _tapCount = 1;

            // Without a saved slot (none kept for this session) the page opens without prefilled
            // interests, as SetValues prefills nothing then.
            if (App.IsSetFreeTime && SessionManager.UserFreeTime != null)
            {
                await Navigation.PushModalAsync(new ManageInterestPage("FreeTimeEvents", SessionManager.UserFreeTime.user_free_time_activity));
            }
            else
            {
              await Navigation.PushModalAsync(new ManageInterestPage("FreeTimeEvents"));
            }
            // Runs once the push task completes; the guard is then reset so a later tap can open
            // the page again.
            createEventViewModel.isValueUpdated = App.IsSetFreeTime;
            _tapCount = 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!_isFirstAppear)
            {
                _isFirstAppear = true;
                // Runs only on the first appearance, after the constructor has prefilled or
                // cleared the fields.
                createEventViewModel.SetInterests();
            }
        }

        void FromDate_Tapped(object sender, EventArgs e)
        {
            // Unfocusing a picker that already holds focus makes the following Focus a fresh focus
            // change, so a repeated tap can open it again; both calls run on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (dtPkrFromDate.IsFocused)
                {
                    dtPkrFromDate.Unfocus();
                }
                dtPkrFromDate.Focus();
            });
            // The updated flag follows App.IsSetFreeTime, so it is true only when a saved
            // free-time slot is being edited.
            createEventViewModel.isValueUpdated = App.IsSetFreeTime;          
        }

        void FromTime_Tapped(object sender, EventArgs e)
        {
            // Same unfocus-then-focus sequence as FromDate_Tapped, for the start time picker.
            Device.BeginInvokeOnMainThread(() => {
                if (timePkrFromTime.IsFocused)
                {
                    timePkrFromTime.Unfocus();
                }
                timePkrFromTime.Focus();
            });
            createEventViewModel.isValueUpdated = App.IsSetFreeTime;
        }

        void ToDate_Tapped(object sender, EventArgs e)
        {
            // Same unfocus-then-focus sequence as FromDate_Tapped, for the end date picker.
            Device.BeginInvokeOnMainThread(() => {
                {
                   if(dtPkrToDate.IsFocused)
                    {
                        dtPkrToDate.Unfocus();
                    }
                    dtPkrToDate.Focus();
                }
            });
            createEventViewModel.isValueUpdated = App.IsSetFreeTime;
        }

        void ToTime_Tapped(object sender, EventArgs e)
        {
            // Same unfocus-then-focus sequence as FromDate_Tapped, for the end time picker.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (timePkrToTime.IsFocused)
                {
                    timePkrToTime.Unfocus();
                }
                timePkrToTime.Focus();
            });
            createEventViewModel.isValueUpdated = App.IsSetFreeTime;
        }

        /// <summary>
        /// Turns the TimeSpan into a DateTime on the first calendar day and formats it in 12-hour
        /// form, e.g. 14:05 gives "2:05 PM". A negative span throws, and a span of a day or more
        /// wraps to its time of day.
        /// </summary>
        void TimeFormat(TimeSpan Time, Label label)
        {
            DateTime dt = new DateTime(Time.Ticks);
            label.Text = dt.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture);
        }
   
        void TimePkrFromTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The picker raises PropertyChanged for many properties, and only names containing
            // "Time" count as a pick. The label is taken from the view model's EventFromTime, not
            // from the picker.
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallStartTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventFromTime, lblStartTime);
                createEventViewModel.isStartTimeSelected = true;
            }
        }

        void TimePkrToTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Mirrors the start time handler, for EventToTime and the end labels.
            if (e.PropertyName.Contains("Time"))
            {
                lblSmallEndTime.TextColor = Color.FromHex("#5e6580");
                TimeFormat(createEventViewModel.EventToTime, lblEndTime);
                createEventViewModel.isEndTimeSelected = true;
            }
        }

        void FromDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            // The label text comes from the view model's EventFromDate rather than from e.NewDate.
            lblSmall.TextColor = Color.FromHex("#5e6580");
            lblStartDate.Text = createEventViewModel.EventFromDate.ToString("MMM dd,yyyy");
            createEventViewModel.isStartDateSelected = true;
        }

        void ToDate_PropertyChanged(object sender, DateChangedEventArgs e)
        {
            // Mirrors FromDate_PropertyChanged, for EventToDate and the end date labels.
            lblSmallEndDate.TextColor = Color.FromHex("#5e6580");
            lblEndDate.Text = createEventViewModel.EventToDate.ToString("MMM dd,yyyy");
            createEventViewModel.isEndDateSelected = true;
        }
    }
}
