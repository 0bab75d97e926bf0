/*
 * Lets the user pick interest activities, grouped into expandable accordion sections, and submits
 * them once at least five are chosen. The constructor seeds the selection from the view model's
 * existing user interests, then starts a load that fetches categories from the server and builds
 * one accordion node per category. Each node holds a three-column flow list of tiles whose tick
 * overlay is bound to is_active. Tapping a tile flips that flag and toggles the activity id in the
 * shared selectedInterest list, which tile building also reads to mark pre-selected tiles. The
 * submit handler passes that list to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;

namespace ValleRo
{
	public partial class SelectInterestPage : BaseContentPage
	{
		private readonly IUserService userService;
		private List<Interest> allInterests;
		/// <summary>
		/// Holds one entry per selected activity id and is the list sent on submit.
		/// </summary>
		private List<SetInterest> selectedInterest;
		private readonly CreateEventViewModel createEventViewModel;
		public SelectInterestPage()
		{
			InitializeComponent();
			createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
			BindingContext = createEventViewModel;
			userService = new UserService();
			allInterests = new List<Interest>();
			selectedInterest = new List<SetInterest>();
			// Seeding must run before BuildScreenContent, because the tiles take their initial
			// is_active state from this list.
			if (createEventViewModel.UserIntrestsList != null && createEventViewModel.UserIntrestsList.Count > 0)
			{
				foreach (var item in createEventViewModel.UserIntrestsList)
				{
					selectedInterest.Add(new SetInterest()
					{
						activity = item.id
					});
				}
			}
			// The close icon and the larger header padding appear only when the page type string
			// equals "UserIntrestPage".
			if (App.UserPageType == "UserIntrestPage")
			{
				stkCross.IsVisible = true;
				stkHeader.Padding = new Thickness(0, 30, 0, 35);
			}
			else
			{
				stkCross.IsVisible = false;
			}
			// The constructor does not await this load, so the page shows with IsLoading on until
			// the fetch finishes.
			BuildScreenContent();
		}
		private async void BuildScreenContent()
		{
			// Without an access token nothing is fetched and the categories container stays empty.
			if (!string.IsNullOrEmpty(SessionManager.AccessToken))
			{
				createEventViewModel.IsLoading = true;
				ResponseData<ServiceResponse<List<Interest>>> response = await userService.GetAllInterests(
						 App.ServerUrl + "/api/getinterests/");
				if (response.Success && response.ResponseObject.StatusCode == 200)
				{
					allInterests = response.ResponseObject.Data;
					if (allInterests != null && allInterests.Count > 0)
					{
						DynamicallyBuildUI(allInterests);
					}
          createEventViewModel.IsLoading = false;
				}
				else if (response.Success && response.ResponseObject.StatusCode == 111)
				{
					await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert",
									 "OK");
				}
				else
				{
					await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
				}
				createEventViewModel.IsLoading = false;
			}
		}
		private void DynamicallyBuildUI(List<Interest> list)
		{
			foreach (var item in list)
			{
				// The row count is the activity count divided by three, rounded up. For example, 7
				// activities give 2 full rows plus a remainder of 1, so 3 rows and a height of 300
				// for both the list and the expanded accordion.
				var listCount = item.interest_activity.Count;
				var fullRows = listCount / 3;
				listCount = listCount % 3 > 0 ? fullRows + 1 : fullRows;
				var accordianContent = BuildNestedAccordion(item.interest_activity, listCount * 100);
				var accordionNode = AccordionFactory.CreateNewNode(new AcNodeConfiguration
				{
					HeaderIcon = PageHelper.GetInterestImage(item.image),
					HeaderText = item.title,
					HeaderBackGroundColor = Color.FromHex("#fff"),
					HeaderTextColor = Color.FromHex("#434343"),
					FontSize = 15,
					ExpandedContentHeight = listCount * 100
				}, accordianContent);
				categories.Children.Add(accordionNode);
			}
		}
		void SetInterest_Clicked(object sender, EventArgs e)
		{
			// Count > 4 enforces the minimum of five selections stated in the alert.
			if (selectedInterest != null && selectedInterest.Count > 4)
			{
				SetInterestData interests = new SetInterestData()
				{
					interests = selectedInterest
				};

          createEventViewModel.SetUserInterest(interests);
			}
			else
			{
				DisplayAlert("Message", "Select atleast 5 interests to proceed.", "OK");
			}
		}
		private View BuildNestedAccordion(List<InterestActivity> listSelect, double height)
		{
			var mainContainer = new StackLayout { };
			foreach (var item in listSelect)
			{
				// Overwrites each item's image in place with the value from GetInterestImage, then
				// marks the item active if its id is already selected.
				item.image = PageHelper.GetInterestImage(item.image);
				var activity = selectedInterest.Where(x => x.activity == item.id).FirstOrDefault();
				item.is_active = activity != null ? true : false;
			}
			FlowListView list = new FlowListView
			{
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.Default,
				HeightRequest = height,
				FlowColumnCount = 3
			};
			list.FlowItemTapped += CategoryTappedAction;
			var flowListTemplate = new DataTemplate(() =>
			{
				var container = new Grid
				{
					Margin = new Thickness(5, 5, 0, 0),
					ColumnDefinitions =
					{
						new ColumnDefinition{Width = new GridLength(1, GridUnitType.Auto) }
					},
					HorizontalOptions = LayoutOptions.Center

				};

				// The background, the icon-and-title stack and the tick overlay all go into grid
				// cell 0,0, so the order they are added decides their stacking and the tick sits
				// on top.
				Image background = new Image
				{
					Source = "interestBg.png",
					HeightRequest = 88,
					WidthRequest = 99,
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.Fill
				};

				Image interestImage = new Image
				{
					HeightRequest = 40,
					WidthRequest = 40,
					VerticalOptions = LayoutOptions.Start,
					Aspect = Aspect.AspectFit
				};
				interestImage.SetBinding(Image.SourceProperty, new Binding("image"));
				ExtendedLabel titleLabel = new ExtendedLabel
				{
					FontFace = FontFace.London1960,
					FontSize = 11,
					TextColor = Color.FromHex("#434343"),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.End,
					Margin = new Thickness(5, 0, 5, 0),
					LineBreakMode = LineBreakMode.TailTruncation
				};

				titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
				StackLayout stk = new StackLayout
				{
					Padding = new Thickness(0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					BackgroundColor = Color.Transparent,
					Spacing = 10,
					Margin = 0
				};
				stk.Children.Add(interestImage);
				stk.Children.Add(titleLabel);

				Image tickCheck = new Image
				{
					Source = "selectedInterest.png",
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.Fill,
					HeightRequest = 88,
					WidthRequest = 99
				};
				tickCheck.SetBinding(IsVisibleProperty, new Binding("is_active"));
				container.Children.Add(background, 0, 0);
				container.Children.Add(stk, 0, 0);
				container.Children.Add(tickCheck, 0, 0);
				return container;
			});
			list.FlowColumnTemplate = flowListTemplate;
			list.FlowItemsSource = listSelect;
			list.BackgroundColor = Color.FromHex("#EEF5FB");
			mainContainer.Children.Add(list);
			return mainContainer;
		}
		void CategoryTappedAction(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null)
			{
				return;
			}
			// The cast relies on FlowItemsSource being the InterestActivity list set in
			// BuildNestedAccordion.
			var item = (InterestActivity)e.Item;
			if (item.is_active)
			{
				item.is_active = false;
			}
			else
			{
				item.is_active = true;
			}
			var activity = new SetInterest
			{
				activity = item.id
			};
			// The tile flag and the selection list are toggled separately, and they stay in step
			// only because each tap flips both.
			AddEditInterestList(activity);
		}
		private void AddEditInterestList(SetInterest setInterest)
		{
			var check = selectedInterest.Where(x => x.activity == setInterest.activity).FirstOrDefault();
			if (check != null)
			{
				// Builds a new list without that id rather than removing in place, which drops
				// every entry with a matching id.
				selectedInterest = selectedInterest.Where(x => x.activity != setInterest.activity).ToList();
			}
			else
			{
				selectedInterest.Add(setInterest);
			}
		}
		private void Cross_Icon_Tapped(object sender, EventArgs e)
		{
			// Closes the modal page without submitting the selection.
			Navigation.PopModalAsync();
		}
	}
}
