/*
 * A reusable header view whose back button leaves the current page and whose properties pass
 * straight through to child controls declared in the XAML. The back tap chooses between a
 * navigation-stack pop and a modal pop by reading the shared App.IsPagePush flag. If either pop
 * throws, the app restarts navigation from StartPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValleRo
{
	public partial class AppNavigationHeader : ContentView
	{
		/// <summary>
		/// Set while a back navigation is running, so repeated taps are ignored until the pop
		/// finishes.
		/// </summary>
		private bool disable;

		public AppNavigationHeader()
		{
			InitializeComponent();

			btnBack.Clicked += async (sender, e) =>
			{
				if (disable)
					return;
				disable = true;
				try
				{
					// App.IsPagePush is cleared before popping, so the next back tap is treated as
					// a modal dismissal unless another push sets the flag again.
					if (App.IsPagePush)
					{
						App.IsPagePush = false;
						await Navigation.PopAsync();
					}
					else
						await Navigation.PopModalAsync();
					disable = false;
				}
				catch (Exception ex)
				{
					// If either pop throws, the whole navigation stack is replaced by a new
					// NavigationPage rooted at StartPage.
					Application.Current.MainPage = new NavigationPage(new StartPage());
				}
			};
		}

		/// <summary>
		/// These setters write directly to the named child controls, so they work only after
		/// InitializeComponent has created those controls.
		/// </summary>
		public string HeaderTitle
		{
			set
			{ lblHeaderText.Text = value; }
			get
			{ return (lblHeaderText.Text); }
		}

		public string LocationText
		{
			set
			{ locationText.Text = value; }
			get
			{ return (locationText.Text); }
		}

		public Color HeaderTitleColor
		{
			set
			{ lblHeaderText.TextColor = value; }
			get
			{ return lblHeaderText.TextColor; }
		}

		public bool IsHeaderTitleVisible
		{
			get { return lblHeaderText.IsVisible; }
			set { lblHeaderText.IsVisible = value; }
		}
		public bool IsBackButtonVisible
		{
			get { return btnBack.IsVisible; }
			set { btnBack.IsVisible = value; }
		}

		public bool IsStackLocationVisible
		{
			get { return stackLocation.IsVisible; }
			set { stackLocation.IsVisible = value; }
		}
		public bool IsSearchIconVisible
		{
			get { return searchIcon.IsVisible; }
			set { searchIcon.IsVisible = value; }
		}
		public bool IsNotificationIconVisible
		{
			get { return notificationIcon.IsVisible; }
			set { notificationIcon.IsVisible = value; }
		}

		public bool IsCancelTextVisible
		{
			get { return cancelText.IsVisible; }
			set { cancelText.IsVisible = value; }
		}

		public FileImageSource BackImageSource
		{
			get { return btnBack.Image; }
			set { btnBack.Image = value; }
		}
	}
}
