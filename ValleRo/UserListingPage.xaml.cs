/*
 * Shows the users going to the event, one page at a time, using the CreateEventViewModel. The
 * constructor fetches the first page and the list's load-more command fetches each one after it.
 * GetUsersList asks the view model for page pageNo and turns every entry of its UserList into a
 * UserGoingOnEventDetail row. It appends those rows to userList and advances pageNo only when the
 * fetch reports success.
 */
using IO.Swagger.Api;
using IO.Swagger.Model;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class UserListingPage : BaseContentPage
    {
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// This starts at 1. A failed or thrown fetch leaves it unchanged, so the next load-more
        /// asks for the same page again.
        /// </summary>
        int pageNo = 1;
        /// <summary>
        /// This grows across pages, and the list is always shown from a copy of it.
        /// </summary>
        List<UserGoingOnEventDetail> userList = new List<UserGoingOnEventDetail>();
        public UserListingPage()
        {
            InitializeComponent();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;
            GetUsersList();
            // The list asks for more rows through this command, and each call fetches whatever
            // page pageNo currently holds. It is skipped while a fetch is still running, so the same
            // page is not fetched and appended twice.
            listUsers.LoadMoreCommand = new Command(() =>
            {
                if (!createEventViewModel.IsLoading)
                    GetUsersList();
            });
        }
        void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
        /// <summary>
        /// Because the method is async void, its errors cannot reach the caller, so every exception
        /// is caught here and shown as an alert; IsLoading is cleared on every path.
        /// </summary>
        async void GetUsersList()
        {
            try
            {
                createEventViewModel.IsLoading = true;
                var response = await createEventViewModel.GetAllUsersGoingOnEvent(pageNo);
                if (response)
                {
                    // Interests show at most three activity titles. For the titles Hiking, Chess,
                    // Yoga and Golf, the loop stops after Yoga with "Hiking, Chess, Yoga, ", and
                    // the two TrimEnd calls strip the trailing space and then the comma.
                    string userinterests = string.Empty;
                    int interestsCount = 0;
                    foreach(var item in createEventViewModel.UserList)
                    {
                        userinterests = string.Empty;
                        interestsCount = 0;
                        // A user whose activities are null or empty gets an empty interests
                        // string.
                        if(item.UserInfo.Activities!= null && item.UserInfo.Activities.Count > 0)
                        {
                            foreach(var activity in item.UserInfo.Activities)
                            {
                                userinterests = userinterests + activity.Activity.Title + ", ";
                                interestsCount++;
                                if (interestsCount == 3)
                                    break;
                            }
                            if (userinterests != string.Empty)
                            {
                                userinterests = userinterests.TrimEnd(' ').TrimEnd(',');                                  
                            }
                        }
                        // A missing user id makes .Value throw, which the catch turns into the
                        // alert. A missing image falls back to the default picture, and the
                        // location joins city, state and country with ", " even when some of them
                        // are empty.
                        userList.Add(new UserGoingOnEventDetail
                        {
                            UserId = item.UserInfo.Id.Value,
                            UserName = item.UserInfo.Firstname + " " + item.UserInfo.Lastname,
                            UserIcon = !string.IsNullOrEmpty(item.UserInfo.Image) ? PageHelper.GetUserImage(item.UserInfo.Image) : "defaultProfileImage.png",
                            UserLocation = item.UserInfo.City + ", " + item.UserInfo.State + ", " + item.UserInfo.Country,
                            UserInterests = userinterests
                        });

                    }
                    // A new list is given each time: the same list again raises no change, so
                    // the rows of a later page would not show.
                    listUsers.ItemsSource = new List<UserGoingOnEventDetail>(userList);
                    pageNo = pageNo + 1;
                    createEventViewModel.IsLoading = false;
                }
                createEventViewModel.IsLoading = false;
            }
            catch(Exception)
            {
                createEventViewModel.IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }
        void UserList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection leaves no row highlighted and lets the same row raise the
            // event again when tapped.
            listUsers.SelectedItem = null;
        }
    }

    public class CommentDetail
    {
        public string UserName { get; set; }

        public int CommentId { get; set; }

        public string CommentDate { get; set; }

        public string CommentText { get; set; }

        public bool IsSameUser { get; set; }

        public string UserIcon { get; set; }

        public int UserId { get; set; }
    }

    public class UserGoingOnEventDetail
    {
        public string UserName { get; set; }

        public int UserId { get; set; }

        public string UserIcon { get; set; }

        public string UserLocation { get; set; }

        public string UserInterests { get; set; }
    }
}
