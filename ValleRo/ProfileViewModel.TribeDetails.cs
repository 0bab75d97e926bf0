/*
 * Loads one group's details and members for the profile screen, and adds a user to groups.
 * GetTribeDetails requests the group named by TappedTribeId, copies its name, id and icon into
 * view-model properties, and builds a fresh TribeUserList that is then exposed as
 * ListUsersOnDetail. AddMemberToTribe posts the chosen groups and user id, then rebuilds the main
 * page on the Groups tab. Both methods share IsLoading, sign out on a 401 status, and show a
 * generic alert on other failures.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using IO.Swagger.Model;
using ValleRo.Dependencies;
using System.Collections.Generic;
using System.Linq;
using Plugin.Settings;
using NSServiceManager;
using Xamarin.Auth;
using Newtonsoft.Json;
using IO.Swagger.Api;
using ValleRo.Constants;
using System.Text.RegularExpressions;
using System.Text;

namespace ValleRo
{
	public partial class ProfileViewModel : BaseViewModel
	{
		
#region Tribes ********************************************************************
		/// <summary>
		/// Callers cannot await this async void method, so every failure is caught inside it and
		/// reported through an alert.
		/// </summary>
		public async void GetTribeDetails()
		{
			try
			{
				if (TapCount < 1)
				{
					// A new list on each call stops members of a previously viewed group from
					// lingering.
					TribeUserList = new ObservableCollection<UserInfo> ();
					IsLoading = true;
					TapCount++;

					if (CrossConnectivity.Current.IsConnected == false)
					{
						await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					}
					else
					{
						if (!string.IsNullOrEmpty (SessionManager.AccessToken)) {
							ResponseArrayWrapper tribesDetailWrapper = await new MainServices().Get<ResponseArrayWrapper> ("/api/detailsgroup/" + TappedTribeId + "/");
							// Success needs a wrapper, status 200 and at least one entry;
							// otherwise a 401 signs out and anything else raises the alert.
							if (tribesDetailWrapper != null && tribesDetailWrapper.Status == 200 && tribesDetailWrapper.Response != null && tribesDetailWrapper.Response.Count > 0) {
								// When several entries come back, each one overwrites the name, id
								// and icon, so the last entry wins while its members are all added
								// to the same list.
								foreach (ResponseArray tribe in tribesDetailWrapper.Response) {

									TribeName = tribe.Name; 
									// Id.Value throws when Id has no value, which lands in the
									// catch block and its generic alert.
									TribeId = tribe.Id.Value;
									TribeIcon = !string.IsNullOrEmpty (tribe.Image) ? PageHelper.GetGroupImage (tribe.Image) : "defaultProfileImage.png";
									if (!string.IsNullOrEmpty (tribe.Image)) {
										// The raw image name is kept only when present; otherwise
										// tribeImage keeps its earlier value.
										tribeImage = tribe.Image;									
									}

									/*** Users of Tribes/Groups List  **/
									if (tribe.Users != null && tribe.Users.Count > 0) {
										foreach (UserEvents tribeuser in tribe.Users) {
											string share_interest = string.Empty;
											if (tribeuser.UserInfo.Activities != null && tribeuser.UserInfo.Activities.Count > 0) {
												StringBuilder sb = new StringBuilder ();
												foreach (UserActivity userActivity in tribeuser.UserInfo.Activities) {
													sb.Append (userActivity.Activity.Title + ", ");
												}
												// For activities "Hiking" and "Chess", sb holds
												// "Hiking, Chess, ", Trim gives "Hiking, Chess," and
												// TrimEnd(',') leaves "Hiking, Chess".
												share_interest = !string.IsNullOrEmpty (sb.ToString ()) ? sb.ToString ().Trim ().TrimEnd (',') : string.Empty;
											}

											// First and last names are joined with a space, and
											// the location always holds two ", " separators even
											// when City, State or Country is empty.
											TribeUserList.Add (new UserInfo{ 
												UserName = tribeuser.UserInfo.Firstname + " " + tribeuser.UserInfo.Lastname, 
												UserImage = !string.IsNullOrEmpty (tribeuser.UserInfo.Image) ? PageHelper.GetUserImage (tribeuser.UserInfo.Image) : "defaultProfileImage.png", 
												UserId = tribeuser.UserInfo.Id.Value,  
												UserIntrests = share_interest,
												UserLocation = tribeuser.UserInfo.City + ", " + tribeuser.UserInfo.State + ", " + tribeuser.UserInfo.Country,
												IsDeleteIconVisible = false, Ischecked = false, IsUnchecked = false
											});
										}
									
										// This assigns the same collection instance, and only when
										// the group has members.
										ListUsersOnDetail = TribeUserList;	
									}
								}
							} else {
								if (tribesDetailWrapper != null && tribesDetailWrapper.Status == 401) {
									SignOut ();
								} else {
									await App.Instance.Alert ("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
								}
							}	
						} else {
							await App.Instance.Alert ("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
						}
					}
					// Reached on every path that does not throw, including the offline alert, so
					// the next tap can fetch again.
					TapCount = 0; IsLoading = false;
				} 
			} 
			catch (Exception ex)
			{
				IsLoading = false; TapCount = 0;
				await App.Instance.Alert ("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}
		}
#endregion			
			
#region Add Members  To adding users to the Tribe/Group **************************************************
		
		/// <summary>
		/// Adds the member to tribe.
		/// </summary>
		/// <param name="tribeList">Tribes to add the user to.</param>
		/// <param name="userId">User identifier.</param>
		public async Task AddMemberToTribe(List<Tribe> tribeList, int userId)
		{
			try
			{
				IsLoading = true;
				/*** Checking what is the Connectivity State 'Connected' or 'Not-Connected'  ***/
				if (CrossConnectivity.Current.IsConnected == false){
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				}else{
                AddTribeMember members = new AddTribeMember
                {
                    tribes = tribeList,
                    user_id = userId
                };
					ResponseData<ServiceResponse<CustomServiceResponse>> addMemberResponse = await userService.AddMemberToTribe(App.ServerUrl + "/api/tribememberadd/", members);
					// Both the call's Success flag and a wrapped StatusCode of 200 are required.
					if (addMemberResponse.Success && addMemberResponse.ResponseObject.StatusCode == 200) {
						await App.Instance.Alert ("Member added successfully", "Alert", "OK");
						// Replacing MainPage starts a new navigation stack on the Groups page,
						// which drops the current page history.
						Application.Current.MainPage = new NavigationPage (new MainPage (ActivePage.Groups));
					} else {
						if (addMemberResponse != null && addMemberResponse.ResponseObject != null && addMemberResponse.ResponseObject.StatusCode == 401) {
							SignOut ();
						} else {
							IsLoading = false;
							await App.Instance.Alert ("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
						}
					}
				}
				IsLoading = false;
			}
			catch (Exception ex)
			{
				IsLoading = false;
				await App.Instance.Alert ("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}
		}

#endregion			
	}
}
