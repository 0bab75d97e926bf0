/*
 * Lists notifications and opens a modal detail page for the one tapped. The constructor resets the
 * view model's notification paging to the first page and clears both lists before starting the
 * fetch. The page that opens depends on the item's NotificationTitle. The tapCount flag blocks a
 * second tap while a navigation await is still pending.
 */
using System;

using ValleRo.Constants;

using Plugin.Connectivity;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class NotificationsPage : BaseContentPage
    {
        /// <summary>
        /// Used as a 0/1 busy flag shared by both handlers, so a back tap and an item tap cannot
        /// start navigations at the same time.
        /// </summary>
        private int tapCount;
        private readonly CreateEventViewModel createEventViewModel;

        public NotificationsPage() 
		{
			InitializeComponent();

            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;

            createEventViewModel.pageNotifications = 1;
            createEventViewModel.NotificationsList.Clear();
            createEventViewModel.tempNotificationList.Clear();
            // Not awaited; the list fills in after the constructor returns.
            createEventViewModel.GetNotificationList();
		}

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (tapCount < 1)
            {
                tapCount = 1;
                await Navigation.PopModalAsync();
                tapCount = 0;
            }
        }

        private async void Notification_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (tapCount < 1)
            {
                tapCount = 1;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    // The alert is not awaited. Resetting tapCount lets the user tap again after
                    // reconnecting.
                    App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    tapCount = 0;
                    return;
                }

                var details = (NotificationDetail)e.SelectedItem;
                // Titles are matched exactly, and any other title falls through to
                // EventDetailPage.
                if (details.NotificationTitle == "Event Cancel")
                {
                    // Clearing the selection lets the same row be tapped again. The ItemSelected
                    // raised with a null item is ignored because tapCount is still 1.
                    listNotifications.SelectedItem = null;
                    await Navigation.PushModalAsync(new CancelledEventDetailPage(details.EventId));
                    tapCount = 0;
                }
                else if (details.NotificationTitle == "New Group")
                {
                    listNotifications.SelectedItem = null;
                    await Navigation.PushModalAsync(new GroupDetailPage(details.GroupId));
                    tapCount = 0;
                }
                else
                {
                    listNotifications.SelectedItem = null;
                    await Navigation.PushModalAsync(new EventDetailPage(details.EventId));
                    tapCount = 0;
                }
            }
        }
    }
}
