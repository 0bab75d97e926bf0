/*
 * View model holding the user's Token, which the constructor creates empty so UserToken starts out
 * non-null.
 */
using Xamarin.Forms;
using DLToolkit.Forms.Controls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.Settings;

namespace ValleRo
{
	public class UserViewModel : BaseViewModel
	{

		public UserViewModel()
		{
			UserToken = new Token();
		}


		#region Public

		public Token UserToken { get; set; }

		#endregion
	}
}
