/*
 * Lets the user choose interests: the current selection is copied from the shared
 * CreateEventViewModel, or built from the free-time activities passed in, into
 * listSelectedInterest. BuildScreenContent then fetches all interest categories and builds one
 * accordion node per category, each holding a tappable three-column grid, while BindUserInterest
 * fills a display-only grid of the user's own interests. A tap toggles an activity's is_active
 * flag, adds or removes it in listSelectedInterest and rebuilds the selected grid. Confirming
 * copies the selection into the create-event view model, and into the profile view model when one
 * was resolved, then closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
	public partial class ManageInterestPage : BaseContentPage
	{
		/// <summary>
		/// Tap gate: CategoryTappedAction sets it to 1 and ignores taps while it is not below 1;
		/// CreateSelectedInterestGrid, or the early return for an active but unlisted item, sets it
		/// back to 0, so a second tap is dropped until the selected grid has been rebuilt.
		/// </summary>
		private int _tapCount;


        readonly IUserService userService;

        List<Interest> allInterests;
        /// <summary>
        /// SetInterest id wrappers built on confirm and handed to the view model as
        /// SelectedCreateInterests.
        /// </summary>
        List<SetInterest> selectedInterest = new List<SetInterest>();
		readonly string pageType;
		readonly CreateEventViewModel createEventViewModel;
		readonly ProfileViewModel profileViewModel;
		/// <summary>
		/// Working selection for this page, matched by id everywhere, and the item source of the
		/// selected grid.
		/// </summary>
		List<InterestActivity> listSelectedInterest = new List<InterestActivity>();
		/// <summary>
		/// Initializes a new instance of the <see cref="T:ValleRo.ManageInterestPage"/> class.
		/// </summary>
		/// <param name="pageType">Page type.</param>
		public ManageInterestPage(string pageType)
		{
			InitializeComponent();
			this.createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
			// Resolved only by this constructor; the free-time constructor leaves it null, which
			// is why SetInterest_Clicked checks it before use.
			this.profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
			BindingContext = this.createEventViewModel;
			this.pageType = pageType;

            userService = new UserService();
            allInterests = new List<Interest>();
            // The selection must be filled before BuildScreenContent, because BuildNestedAccordion
            // marks activities active by looking up their ids in listSelectedInterest.
            SetSelectedInterests();
			BuildScreenContent();
		}

		public ManageInterestPage(string pageType, List<UserFreeTimeActivity> selectedItems)
		{
			InitializeComponent();
			this.createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
			BindingContext = this.createEventViewModel;
			this.pageType = pageType;

			userService = new UserService();
			allInterests = new List<Interest>();
			// Unlike the other constructor, this one also replaces the view model's
			// SelectedCreateInterests straight away, before the user confirms.
			SetFreeTimeSelectedInterests(selectedItems);
			BuildScreenContent();
		}

		/// <summary>
		/// Sets the selected interests.
		/// </summary>
		void SetSelectedInterests()
		{
			// Copies the items rather than sharing the list, so toggles on this page leave the
			// view model's list unchanged until SetInterest_Clicked.
			listSelectedInterest.Clear();
			foreach (var item in createEventViewModel.listSelectedInterest)
			{
				listSelectedInterest.Add(item);
			}
			CreateSelectedInterestGrid();
		}
		/// <summary>
		/// Sets the selected interests.
		/// </summary>
		void SetFreeTimeSelectedInterests(List<UserFreeTimeActivity> listInterest)
		{
			listSelectedInterest.Clear();
			createEventViewModel.SelectedCreateInterests.Clear();
			foreach (var item in listInterest)
			{
				// Sets the flag on the passed activity objects themselves, so the caller's items
				// change too.
				item.activity.is_active = true;
				listSelectedInterest.Add(item.activity);
				createEventViewModel.SelectedCreateInterests.Add(new SetInterest() { activity = item.activity.id });
			}
			CreateSelectedInterestGrid();
		}


		void Cross_Icon_Tapped(object sender, EventArgs e)
		{
			// Closes without copying listSelectedInterest back; anything
			// SetFreeTimeSelectedInterests already wrote to the view model stays.
			Navigation.PopModalAsync();
		}


		/// <summary>
		/// Builds the screen content.
		/// </summary>
		async void BuildScreenContent()
		{
			// Runs as async void from the constructor, so failures cannot reach a caller; any
			// exception is swallowed here after clearing IsLoading. Without an access token
			// nothing is fetched.
			try
			{
				if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
						createEventViewModel.IsLoading = true;
                    var response = await userService.GetAllInterests(App.ServerUrl + "/api/getinterests/");

                    // Only a 200 reply with non-null, non-empty data builds the accordions; a 200
                    // with no categories just clears IsLoading.
                    if (response.Success && (response.ResponseObject.StatusCode == 200))
                    {
                        allInterests = response.ResponseObject.Data;
                        if (allInterests != null)
                        {
                            if (allInterests.Count > 0)
                            {
                                // Created fresh after each successful load, and empty from the
                                // start, so SetInterest_Clicked can add to it even if no load
                                // succeeded.
                                selectedInterest = new List<SetInterest>();
                                // BindUserInterest is async void and not awaited, so the user's
                                // interests load while the category nodes are built; it sets and
                                // clears IsLoading on its own, so the flag is cleared by whichever
                                // request finishes last or first.
                                BindUserInterest();
                                DynamicallyBuildUI(allInterests);
                            }
                        }
							createEventViewModel.IsLoading = false;
					}
                    else if (response.ResponseObject != null && response.ResponseObject.StatusCode == 401)
                    {
                        // Matched even when Success is false, as long as a response object came
                        // back.
                        createEventViewModel.SignOut();
                    }
                    else if (response.Success && response.ResponseObject.StatusCode == 111)
                    {
						// Code 111 shows the first non_field_errors message from the server.
						await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
					}
						createEventViewModel.IsLoading = false;
				}
			}
			catch(Exception)
			{
				createEventViewModel.IsLoading = false;
			}
        }



		void SetInterest_Clicked(object sender, EventArgs e)
		{
			try
			{
				// An empty selection blocks confirming and shows an alert instead.
				if(listSelectedInterest!=null && listSelectedInterest.Count>0)
				{ 
					foreach (var item in listSelectedInterest)
					{
						// Each selected activity becomes a SetInterest carrying only its id.
						selectedInterest.Add(new SetInterest() { activity = item.id });
					}
					// Hands over the list instance itself, so the view model and this page then
					// share it.
					createEventViewModel.SelectedCreateInterests = selectedInterest;
					// Cleared and refilled instead of replaced, so any other holder of the view
					// model's list instance sees the new contents.
					createEventViewModel.listSelectedInterest.Clear();
                    if(profileViewModel!=null && profileViewModel.SelectedIntrestsList!= null)
                    {
						profileViewModel.SelectedIntrestsList.Clear();
					}
					foreach (var interest in listSelectedInterest)
					{
						createEventViewModel.listSelectedInterest.Add(interest);
						if(profileViewModel!=null && profileViewModel.SelectedIntrestsList!=null)
						{ 
							profileViewModel.SelectedIntrestsList.Add(interest);
						}
					}
					// Called after the list is refilled so the label is built from the new
					// selection.
					createEventViewModel.SetInterestLabel();
					Navigation.PopModalAsync();
				}
				else
				{
					// The alert is not awaited; the page stays open.
					DisplayAlert("Alert", "Select interest to proceed", "OK");
				}
			}
			catch (Exception)
			{

			}

        }


		#region Tapped Events
		/// <summary>
		/// Each section header toggles its scroll area and swaps the arrow image to match the new
		/// state.
		/// </summary>
		void SelectedInterestTapped(object sender, EventArgs e)
		{
			scrollSelectedInterest.IsVisible = !scrollSelectedInterest.IsVisible;
			imgSelectInterest.Source = scrollSelectedInterest.IsVisible ? "arrowExpandedWhite.png" : "arrowCollapsedWhite.png";
		}
		void YourInterestTapped(object sender, EventArgs e)
		{
			scrollYourInterest.IsVisible = !scrollYourInterest.IsVisible;
			imgYourInterest.Source = scrollYourInterest.IsVisible ? "arrowExpandedWhite.png" : "arrowCollapsedWhite.png";
		}
		void AllInterestTapped(object sender, EventArgs e)
		{
			scrollAllInterests.IsVisible = !scrollAllInterests.IsVisible;
			imgAllInterest.Source = scrollAllInterests.IsVisible ? "arrowExpandedWhite.png" : "arrowCollapsedWhite.png";
		}
		#endregion


		/// <summary>
		/// Binds the user interests.
		/// </summary>
		async void BindUserInterest()
		{
			// Without an access token the your-interests grid is left empty.
			if (!string.IsNullOrEmpty(SessionManager.AccessToken))
			{
				createEventViewModel.IsLoading = true;
				var response = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
				if (response.Success && response.ResponseObject.StatusCode == 200)
				{
					// Only the activity inside each user interest record is kept.
					var tempList = new List<InterestActivity>();

					foreach (var item in response.ResponseObject.Data)
					{
						tempList.Add(item.activity);
					}
					foreach (var item in tempList)
					{
						item.image = PageHelper.GetInterestImage(item.image);
						// Forced to false; this grid has no overlay and no tap handler, so it only
						// displays the user's interests.
						item.is_active = false;
					}
					if (tempList.Count > 0)
					{
						// Same three-column layout as the other grids, but no HeightRequest is set
						// here.
						var grid = new DLToolkit.Forms.Controls.FlowListView
						{
							HasUnevenRows = true,
							SeparatorVisibility = SeparatorVisibility.Default,
							FlowColumnCount = 3
						};

						grid.FlowColumnTemplate = new DataTemplate(() =>
						{
							var mainGrid = new Grid
							{
								Margin = new Thickness(5, 5, 0, 0)
							};

							mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
							mainGrid.HorizontalOptions = LayoutOptions.Center;
							var background =  new Image
								{
									Aspect = Aspect.AspectFill,
									HeightRequest = 88,
									WidthRequest = 99, 
									Source = "yourInterestBg.png",
									VerticalOptions = LayoutOptions.Center
								};

							var interestImage = new Image
							{
								Aspect = Aspect.AspectFit,
								HeightRequest = 40,
								WidthRequest = 40,
								VerticalOptions = LayoutOptions.Start
							};
							interestImage.SetBinding(Image.SourceProperty, "image");
							var title = new ExtendedLabel
							{
								FontFace = FontFace.London1960,
								FontSize = 11,
								TextColor = Color.FromHex("#434343"),
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								VerticalOptions = LayoutOptions.End,
								Margin = new Thickness(5, 0, 5, 0),
								LineBreakMode = LineBreakMode.WordWrap
							};
							title.SetBinding(Label.TextProperty, "title");

							var interestStack = new StackLayout
							{
								Padding = new Thickness(0),
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.CenterAndExpand,
								BackgroundColor = Color.Transparent,
								Spacing = 10,
								Margin = 0
							};

							interestStack.Children.Add(interestImage);
							interestStack.Children.Add(title);

							mainGrid.Children.Add(background, 0, 0);
							mainGrid.Children.Add(interestStack, 0, 0);


							return mainGrid;
						});
						grid.FlowItemsSource = tempList;
						grid.BackgroundColor = Color.FromHex("#EEF5FB");
						grdYourInterests.Children.Add(grid, 0, 0);
					}
					else
					{
						// An empty list leaves the your-interests area with no children.
						grdYourInterests.Children.Clear();
					}
				}
				else if (response.Success && response.ResponseObject.StatusCode == 111)
				{
					await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
				}
				else
				{
					await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
				}
				createEventViewModel.IsLoading = false;
			}

		}


		void DynamicallyBuildUI(List<Interest> list)
		{
			foreach (var category in list)
			{
				// Row count is count divided by 3 rounded up: 7 activities give 7 / 3 = 2 with
				// remainder 1, so 3 rows; 6 give exactly 2; 0 give 0.
				int c = category.interest_activity.Count;
				int temp = c / 3;
				c = (c % 3) > 0 ? temp + 1 : temp;

				// The same rows times 100 is passed both as the grid's HeightRequest and as
				// ExpandedContentHeight, so the expanded node reserves exactly the grid's space.
				var nestedTree = BuildNestedAccordion(category.interest_activity, c * 100);
				var node = AccordionFactory.CreateNewNode(new AcNodeConfiguration
				{
					HeaderIcon = PageHelper.GetInterestImage(category.image),
					HeaderText = category.title,
					HeaderBackGroundColor = Color.FromHex("#fff"),
					HeaderTextColor = Color.FromHex("#434343"),
					FontSize = 15,
					ExpandedContentHeight = c * 100,
					LineColor = Color.FromHex("#ECECEC")
				}, nestedTree);
				categories.Children.Add(node);
			}



		}

		/// <summary>
		/// Builds the nested accordion.
		/// </summary>
		/// <returns>The nested accordion.</returns>
		/// <param name="list">List.</param>
		Xamarin.Forms.View BuildNestedAccordion(List<InterestActivity> list, double height)
		{
			var container = new StackLayout();
            foreach (var item in list)
			{
				// Replaces each image value with PageHelper's result in place, changing the
				// objects held in allInterests.
				item.image = PageHelper.GetInterestImage(item.image);
				// Matched by id, not by reference, because these objects come from a separate
				// fetch from those in listSelectedInterest.
				var data = listSelectedInterest.Where(x => x.id == item.id).FirstOrDefault();
				item.is_active = data != null;
			}

			var grid = new DLToolkit.Forms.Controls.FlowListView
			{
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.Default,
				FlowColumnCount = 3,
				HeightRequest = height
			};
			// Only the category grids get a tap handler.
			grid.FlowItemTapped += CategoryTappedAction;
           
            


			grid.FlowColumnTemplate = new DataTemplate(() =>
			{
				var mainGrid = new Grid
				{
					Margin = new Thickness(5, 5, 0, 0)
				};

				mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				mainGrid.HorizontalOptions = LayoutOptions.Center;
				var background = new Image
				{
					Aspect = Aspect.AspectFill,
					HeightRequest = 88,
					WidthRequest = 99,
					Source = "interestBg.png",
					VerticalOptions = LayoutOptions.Center
				};

				var interestImage = new Image
				{
					Aspect = Aspect.AspectFit,
					HeightRequest = 40,
					WidthRequest = 40,
					VerticalOptions = LayoutOptions.Start
				};
				interestImage.SetBinding(Image.SourceProperty, "image");
				var title = new ExtendedLabel
				{
					FontFace = FontFace.London1960,
					FontSize = 11,
					TextColor = Color.FromHex("#434343"),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.End,
					Margin = new Thickness(4, 0, 4, 0),
					LineBreakMode = LineBreakMode.WordWrap
				};
				title.SetBinding(Label.TextProperty, "title");

				var interestStack = new StackLayout
				{
					Padding = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					BackgroundColor = Color.Transparent,
					Spacing = 10,
					Margin = 0
				};

				interestStack.Children.Add(interestImage);
				interestStack.Children.Add(title);

				var selectedOverlay = new Image
				{
					Source = "selectedInterest.png",
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFill,
					HeightRequest = 88,
					WidthRequest = 99
				};
				// The overlay shows whenever the bound item's is_active is true.
				selectedOverlay.SetBinding(Image.IsVisibleProperty, "is_active");

				mainGrid.Children.Add(background, 0, 0);
				mainGrid.Children.Add(interestStack, 0, 0);
				// Added last to the same cell so it is drawn over the background and content.
				mainGrid.Children.Add(selectedOverlay, 0, 0);


				return mainGrid;
			});
			grid.FlowItemsSource = list;
			grid.BackgroundColor = Color.FromHex("#EEF5FB");
			container.Children.Add(grid);
			return container;
		}

		void CategoryTappedAction(object sender, ItemTappedEventArgs e)
		{
            try
            {
				// Drops the tap while a previous one has not yet reset the gate.
				if (_tapCount < 1)
				{
					_tapCount = 1;
					if (e.Item == null)
						return;
					var interest = (InterestActivity)e.Item;
					var data = listSelectedInterest.Where(x => x.id == interest.id).FirstOrDefault();
					// An item flagged active but absent from listSelectedInterest is just switched
					// off and the gate reopened, leaving the list untouched so flag and list
					// agree.
					if (interest.is_active && data == null)
					{
						interest.is_active = !interest.is_active;
						_tapCount = 0;
						return;
					}

					// Flips the flag, then AddEditInterestList toggles list membership; the grid
					// rebuild it triggers reopens the gate.
					interest.is_active = !interest.is_active;
					AddEditInterestList(interest);
				}
			
            }
            catch (Exception)
            {
               
            }

		}


		void AddEditInterestList(InterestActivity interest)
		{
            try
            {
				// Toggles membership by id: a listed entry with the same id is removed even if it
				// is a different object from the tapped one; otherwise the tapped object is added.
				var data = listSelectedInterest.Where(x => x.id == interest.id).FirstOrDefault();
				if (data != null)
				{
					listSelectedInterest.Remove(data);
				}
				else
				{
					listSelectedInterest.Add(interest);
				}
				// Rebuilding the selected grid also resets _tapCount, so this must run after every
				// change.
				CreateSelectedInterestGrid();
			}
            catch (Exception)
            {
               
            }

		}

		void CreateSelectedInterestGrid()
		{
            try
            {
                if (listSelectedInterest != null && listSelectedInterest.Count > 0)
                {
                    // Same rounding up as DynamicallyBuildUI: 4 selected give 4 / 3 = 1 with
                    // remainder 1, so 2 rows and a height of 200.
                    int c = listSelectedInterest.Count;
                    int temp = c / 3;
                    c = (c % 3) > 0 ? temp + 1 : temp;

                    var grid = new DLToolkit.Forms.Controls.FlowListView
                    {
                        HasUnevenRows = true,
                        SeparatorVisibility = SeparatorVisibility.Default,
                        FlowColumnCount = 3,
                        HeightRequest = c * 100,
                    };

					grid.FlowColumnTemplate = new DataTemplate(() =>
                    {
                        var mainGrid = new Grid
                        {
                            Margin = new Thickness(5, 5, 0, 0)
                        };

                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        mainGrid.HorizontalOptions = LayoutOptions.Center;
						var background = new Image
						{
							Aspect = Aspect.AspectFill,
							HeightRequest = 88,
							WidthRequest = 99,
							Source = "interestBg.png",
							VerticalOptions = LayoutOptions.Center
						};

						var interestImage = new Image
						{
							Aspect = Aspect.AspectFit,
							HeightRequest = 40,
							WidthRequest = 40,
							VerticalOptions = LayoutOptions.Start
						};
						interestImage.SetBinding(Image.SourceProperty, "image");
						var title = new ExtendedLabel
						{
							FontFace = FontFace.London1960,
							FontSize = 11,
							TextColor = Color.FromHex("#434343"),
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							VerticalOptions = LayoutOptions.End,
							Margin = new Thickness(5, 0, 5, 0),
							LineBreakMode = LineBreakMode.WordWrap
						};
						title.SetBinding(Label.TextProperty, "title");
                        var interestStack = new StackLayout
                        {
                            Padding = new Thickness(0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            BackgroundColor = Color.Transparent,
                            Spacing = 10,
                            Margin = 0
                        };

                        interestStack.Children.Add(interestImage);
                        interestStack.Children.Add(title);

                        mainGrid.Children.Add(background, 0, 0);
                        mainGrid.Children.Add(interestStack, 0, 0);


                        return mainGrid;
                    });
                    // Cleared first so only the new grid remains in the cell.
                    grdSelectedInterests.Children.Clear();
                    // A fresh grid is built on every change because List<T> raises no change
                    // notifications for the view to follow.
                    grid.FlowItemsSource = listSelectedInterest;
                    grid.BackgroundColor = Color.FromHex("#EEF5FB");
                    grdSelectedInterests.Children.Add(grid, 0, 0);
                    _tapCount = 0;
                }
                else
                {
                    grdSelectedInterests.Children.Clear();
                    _tapCount = 0;
                }
            }
            catch (Exception)
            {
                // Reset even on failure so taps are not blocked for good.
                _tapCount = 0;
            }
		}
	}
}
