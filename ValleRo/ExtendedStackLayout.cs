/*
 * Stack layout that carries tab data for tap handlers; MainPage.MenuItemTapped reads it from the
 * tapped sender.
 */
namespace ValleRo
{
	using Plugin.Connectivity;
	using Xamarin.Forms;
    using XamarinForms.Localize;


    public class ExtendedStackLayout : StackLayout
	{
		public ExtendedStackLayout()
		{

		}
		/// <summary>
		/// Any value other than Create, Groups, Tribes or Profile opens the discover tab.
		/// </summary>
		public ActivePage ActivePage { get; set; }

		public EventListType EventListType { get; set; }

		public GroupsMenu GroupType { get; set; }

		public UserDetails UserDetails { get; set; }

    }
}
