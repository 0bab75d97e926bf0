using System;
using System.ComponentModel;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace ValleRo
{
    public partial class CommentListingPage : BaseContentPage
    {
        int commentId;
        /// <summary>
        /// Id of the comment the open popup acts on. Edit_Clicked and Delete_Tapped set it from the
        /// tapped row's ClassId, and the popup handlers read it. Cancel and the popup handlers
        /// leave it unchanged.
        /// </summary>
        int tapCount = 0;

        /// <summary>
        /// The page's BindingContext. Its IsLoading flag also gates the load-more command, and its
        /// CommentList holds the page most recently returned by GetAllComments.
        /// </summary>
        private readonly CreateEventViewModel createEventViewModel;

        public CommentListingPage()
        {
            InitializeComponent();

            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = createEventViewModel;

            SetScreenDesign();

            // First load, for pageNo 1.
            GetCommentsList();

            
            // The same loader serves the first page and every later page: each call fetches pageNo
            // and appends. A load-more is skipped while a fetch is still running, so the same page
            // is not fetched and appended twice.
            listComments.LoadMoreCommand = new Command(GetCommentsList, () => !createEventViewModel.IsLoading);
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            // Tells the view model whether any comment rows remain after edits and deletes. It is
            // set before the modal is popped so the flag is current when the page closes.
            if (list.Count < 1)
            {
                createEventViewModel.IsCommentList = false;
            }
            else
            {
                createEventViewModel.IsCommentList = true;
            }           
            Navigation.PopModalAsync();
        }

        private void SetScreenDesign()
        {
            // Only on Android do the edit and delete popup frames get a corner radius of 3. Other
            // platforms keep whatever the layout defines.
            if (Device.RuntimePlatform == Device.Android)
            {
                frameEdit.CornerRadius = 3;
                frameDelete.CornerRadius = 3;
            }
        }

        /// <summary>
        /// The next page to request. It starts at 1, goes up by one after each successful load, and
        /// is reset to 1 before the full reload that follows a successful edit or delete.
        /// </summary>
        private int pageNo = 1;
        /// <summary>
        /// Every comment loaded so far, in page order. Successive loads append to it. It is cleared
        /// only after a successful edit or delete.
        /// </summary>
        private List<CommentDetail> commentList = new List<CommentDetail>();
        /// <summary>
        /// The row wrappers bound to the ListView. After each load they are rebuilt from
        /// commentList rather than appended to.
        /// </summary>
        List<MainModel<CommentDetail>> list = new List<MainModel<CommentDetail>>();

        /// <summary>
        /// The type parameter named CommentDetail hides the outer CommentDetail type inside this
        /// class. Comment is just a value of the parameter type. The two flags raise
        /// PropertyChanged only when their value actually changes, so a bound row button toggles
        /// without refreshing the whole list.
        /// </summary>
        public class MainModel<CommentDetail>
            : INotifyPropertyChanged
        {
            /// <summary>
            /// An empty delegate is attached so the setters can raise the event without a null
            /// check.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            public CommentDetail Comment { get; set; }
            bool isEditButtonVisible;

            public bool IsEditButtonVisible
            {
                get => isEditButtonVisible; set
                {
                    if (isEditButtonVisible != value)
                    {
                        isEditButtonVisible = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsEditButtonVisible"));
                    }
                }
            }

            bool isDeleteButtonVisible;

            public bool IsDeleteButtonVisible
            {
                get => isDeleteButtonVisible; set
                {
                    if (isDeleteButtonVisible != value)
                    {
                        isDeleteButtonVisible = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsDeleteButtonVisible"));
                    }
                }
            }

        }

        /// <summary>
        /// Sets IsLoading and fetches pageNo. Each returned item is mapped to a CommentDetail: the
        /// date becomes a three-letter month, two-digit day and four-digit year, the name is first
        /// and last joined by a space, and a missing image falls back to the default icon.
        /// IsSameUser compares the author with the session user. If the fetch returns false,
        /// nothing is appended and pageNo stays put, so the next load-more asks for the same page
        /// again.
        /// </summary>
        private async void GetCommentsList()
        {
            try
            {
                createEventViewModel.IsLoading = true;

                bool isLoaded = await createEventViewModel.GetAllComments(pageNo);
                if (isLoaded)
                {
                    foreach (var item in createEventViewModel.CommentList)
                    {
                        this.commentList.Add(new CommentDetail
                        {
                            CommentId = item.id,
                            CommentDate = Convert.ToDateTime(item.create_date).ToString("MMM dd, yyyy"),
                            CommentText = item.comment_text,
                            UserName = item.user_info.firstname + " " + item.user_info.lastname,
                            UserIcon = string.IsNullOrEmpty(item.user_info.image) ? "defaultProfileImage.png" : PageHelper.GetUserImage(item.user_info.image),
                            UserId = item.user_info.id,
                            IsSameUser = item.user_info.id == SessionManager.UserId
                        });
                    }

                    // Builds a fresh list of wrappers for all comments, not just the new page.
                    // After two pages of 10, for example, 20 wrappers are created, and edit and
                    // delete are shown only on the current user's comments.
                    list = this.commentList.Select((i) => new MainModel<CommentDetail>() { Comment = i, IsEditButtonVisible = i.IsSameUser, IsDeleteButtonVisible = i.IsSameUser }).ToList();
                    listComments.ItemsSource = list;
                    // Advanced only after a successful append, so a failed page is retried rather
                    // than skipped.
                    pageNo++;
                    listComments.IsVisible = list.Count > 0;
                    lblNoCommentsMessage.IsVisible = list.Count < 1;

                    createEventViewModel.IsLoading = false;
                }
                // IsLoading is cleared on both outcomes so the load-more command can run again.
                createEventViewModel.IsLoading = false;
            }
            catch (Exception ex)
            {
                // Any exception, including from the date conversion or a missing user_info, ends
                // in this alert with loading cleared.
                createEventViewModel.IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// Reloads from page 1 after a delete. It handles the case where nothing is left: when page
        /// 1 fails and the view model's CommentList is empty, the rows, the ListView source and the
        /// cached event detail's comments are all cleared.
        /// </summary>
        private async void GetCommentsAfterDeletion()
        {
            try
            {
                createEventViewModel.IsLoading = true;

                bool isLoaded = await createEventViewModel.GetAllComments(pageNo);
                if (isLoaded)
                {
                    foreach (var item in createEventViewModel.CommentList)
                    {
                        this.commentList.Add(new CommentDetail
                        {
                            CommentId = item.id,
                            CommentDate = Convert.ToDateTime(item.create_date).ToString("MMM dd, yyyy"),
                            CommentText = item.comment_text,
                            UserName = item.user_info.firstname + " " + item.user_info.lastname,
                            UserIcon = string.IsNullOrEmpty(item.user_info.image) ? "defaultProfileImage.png" : PageHelper.GetUserImage(item.user_info.image),
                            UserId = item.user_info.id,
                            IsSameUser = item.user_info.id == SessionManager.UserId
                        });
                    }

                    list = this.commentList.Select((i) => new MainModel<CommentDetail>() { Comment = i, IsEditButtonVisible = i.IsSameUser, IsDeleteButtonVisible = i.IsSameUser }).ToList();
                    listComments.ItemsSource = list;
                    pageNo++;
                    createEventViewModel.IsLoading = false;
                }

                else if (!isLoaded && pageNo == 1 && createEventViewModel.CommentList.Count == 0)
                {
                    list.Clear();
                    listComments.ItemsSource = null;
                    // Keeps the cached first event detail in step with the empty list.
                    createEventViewModel.EventDetailList[0].comments.Clear();
                }
               
                // These are updated after either branch, so the no-comments label appears once the
                // last comment is deleted.
                listComments.IsVisible = list.Count > 0;
                lblNoCommentsMessage.IsVisible = list.Count < 1;

                createEventViewModel.IsLoading = false;
            }
            catch (Exception ex)
            {
                createEventViewModel.IsLoading = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }



        /// <summary>
        /// Returns a deferred query. It is evaluated against list at enumeration time and matches
        /// rows by the current commentId.
        /// </summary>
        private IEnumerable<CommentDetail> GetCommentDetail()
        {
            return list.Where(item => item.Comment.CommentId == commentId).Select(item => item.Comment);
        }

        private void Edit_Clicked(object sender, EventArgs e)
        {
            if (tapCount < 1)
            {
                StackLayout stack = (StackLayout)sender;
                // The row's ClassId must hold a numeric comment id. Otherwise Convert.ToInt32
                // throws inside this event handler.
                commentId = Convert.ToInt32(stack.ClassId);
                IEnumerable<CommentDetail> CommentDetailList = GetCommentDetail();
                // When no row matches, the popup still opens but keeps the fields from the last
                // comment shown.
                if (CommentDetailList != null && CommentDetailList.Count() > 0)
                {
                    var commentDetail = CommentDetailList.FirstOrDefault();
                    imageUserProfileEditPopup.Source = commentDetail.UserIcon;
                    lblUserNameEditPopup.Text = commentDetail.UserName;
                    lblCommentDateEditPopup.Text = commentDetail.CommentDate;
                    editorCommentTextEditPopup.Text = commentDetail.CommentText;
                }

                // One overlay grid sits behind both the edit and delete popups.
                grdOverlayDelete.IsVisible = true;
                stackEdit.IsVisible = true;
                tapCount = 0;             
            }
        }

        private void Delete_Tapped(object sender, EventArgs e)
        {
            StackLayout stack = (StackLayout)sender;
            commentId = Convert.ToInt32(stack.ClassId);
            grdOverlayDelete.IsVisible = true;
            stackDelete.IsVisible = true;
        }

        private async void Edit_PopUp_clicked(object sender, EventArgs e)
        {
            // An edit needs a selected comment and text that is not the empty string.
            if (commentId > 0 && editorCommentTextEditPopup.Text != string.Empty)
            {
                try
                {
                    if (await createEventViewModel.EditComment(commentId, editorCommentTextEditPopup.Text))
                    {
                        // Both collections are cleared and paging restarts at 1 so the reload
                        // shows the edited text in place of stale pages. GetCommentsList is not
                        // awaited, so the popup closes while the reload runs.
                        list.Clear();
                        commentList.Clear();
                        pageNo = 1;
                        GetCommentsList();
                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
                catch (Exception ex)
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
                grdOverlayDelete.IsVisible = false;
                stackEdit.IsVisible = false;
            }
            else
                await App.Instance.Alert("Please enter your comment first", "Alert", "OK");

        }

        private async void Delete_PopUp_clicked(object sender, EventArgs e)
        {
            try
            {
                if (await createEventViewModel.DeleteComment(commentId))
                {
                    list.Clear();
                    commentList.Clear();
                    pageNo = 1;
                    // Not awaited. The cached comment removal below runs while the reload is still
                    // in progress.
                    GetCommentsAfterDeletion();

                    // The cached detail may not hold the comment (one posted after the detail loaded).
                    if(createEventViewModel.EventDetailList[0].comments != null && createEventViewModel.EventDetailList[0].comments.Count > 0)
                        createEventViewModel.EventDetailList[0].comments.Remove(createEventViewModel.EventDetailList[0].comments.SingleOrDefault(x => x.id == commentId));
                    
                }
                else
                {
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                }
            }
            catch (Exception ex)
            {
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
            // The delete popup and overlay close whether the delete succeeded, failed or threw.
            grdOverlayDelete.IsVisible = false;
            stackDelete.IsVisible = false;

        }

        /// <summary>
        /// Hides the overlay and both popups. Since only one popup is open at a time, hiding both
        /// is harmless.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            grdOverlayDelete.IsVisible = false;
            stackEdit.IsVisible = false;
            stackDelete.IsVisible = false;
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Caps the edit text at 200 characters by restoring the previous value. Typing a 201st
            // character reverts to the 200-character text, and the TextChanged raised by that
            // restore passes the check.
            if (!string.IsNullOrEmpty(e.NewTextValue) && editorCommentTextEditPopup.Text.Length > 200)
            {
                editorCommentTextEditPopup.Text = e.OldTextValue;
            }
        }

        private void CommentList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops rows from staying highlighted. The resulting
            // ItemSelected call assigns null again, which changes nothing.
            listComments.SelectedItem = null;
        }
    }
}
