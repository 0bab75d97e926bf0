/*
 * Saves a tribe (a group of users) from the profile form and searches for users to add to it. Done
 * checks the name and the chosen members, uploads a picked picture if there is one, and builds a
 * group body that includes the current user. It then posts a new group or puts an update,
 * depending on isUpdateTribe. On success it clears both view models and replaces the main page
 * with the tribes tab. _tapCount acts as a guard against re-entry, and each exit path resets it to
 * zero. SearchUsersFromAPI loads one page of matches into UsersList and reports whether any came
 * back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Auth;
using NSServiceManager;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using IO.Swagger.Model;

namespace ValleRo
{
	public partial class ProfileViewModel : BaseViewModel
	{
		/// <summary>
		/// The handler returns nothing to await, so the caller learns the outcome only through
		/// alerts and navigation.
		/// </summary>
		async void Done()
		{
			// A second tap while a save is still running finds _tapCount at 1 and does nothing.
			if (_tapCount < 1)
			{
				_tapCount = 1;
				if (CrossConnectivity.Current.IsConnected)
				{
					if (string.IsNullOrEmpty(NewTribeName))
					{
						// The guard is reset before the alert so the user can correct the form and
						// tap again.
						_tapCount = 0;

						await App.Instance.Alert("Please enter Tribe Name", "Alert", "OK");
						return;
					}
					else if (SelectedUsersList.Count <= 0)
					{
						_tapCount = 0;

						await App.Instance.Alert("Please add members", "Alert", "OK");
						return;
					}
					else
					{
						try
						{
							IsLoading = true;
							uniqueImageName = string.Empty;

							// The entered name gets a "My Tribe-" prefix, so entering "Runners"
							// sends "My Tribe-Runners".
							Bodydata data = new Bodydata(null)
							{
								Name = "My Tribe-" + NewTribeName,
								GroupType = 2,
								Groupusers = new List<Userid>()
							};

							foreach (var item in SelectedUsersList)
							{
								data.Groupusers.Add(new Userid() { _UserId = item.UserId });
							}

							// The current user is added after the selected members, so every body
							// sent has at least two entries.
							data.Groupusers.Add(new Userid() { _UserId = SessionManager.UserId });

							if (!isUpdateTribe)
							{
								// CanSeek is checked before Length because Length throws on
								// streams that cannot seek, and the && stops evaluating at the
								// first false check.
								if (App.ImageStream != null && App.ImageStream.CanSeek && App.ImageStream.CanRead && App.ImageStream.Length > 0)
								{
									// The picture gets a new GUID's 32 hex digits as its
									// storage key; ".png" is added later when the request body is
									// built.
									uniqueImageName = Guid.NewGuid().ToString("N");

									// The upload finishes before the request is built, so the
									// server never receives a picture name for a file that was not
									// stored.
									await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.groups, uniqueImageName);
								}
								else
								{
									uniqueImageName = string.Empty;
								}
							}
							else
							{
								if (App.ImageStream != null && App.ImageStream.CanSeek && App.ImageStream.CanRead && App.ImageStream.Length > 0)
								{
									uniqueImageName = Guid.NewGuid().ToString("N");

									await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.groups, uniqueImageName);
								}
								else
								{
									if (!string.IsNullOrEmpty(tribeImage))
									{
										data.Image = tribeImage;
									}
									else
									{
										uniqueImageName = string.Empty;
									}
								}
							}

							// Image is reassigned here for every path, so on update with no new
							// picture a value set from tribeImage above is replaced by an empty
							// string when this save uploaded no picture.
							data.Image = (!string.IsNullOrEmpty(uniqueImageName)) ? uniqueImageName + ".png" : string.Empty;

							if (SessionManager.AccessToken != null)
							{
								if (!isUpdateTribe)
								{
									ResponseWrapper response = await new MainServices().Post<ResponseWrapper>("/api/group/", data);

									if (response.Status == 200 && response.Response != null)
									{
										// Both view models are cleared before navigating so the
										// next form opens empty; replacing MainPage also discards
										// the current navigation stack.
										createEventViewModel.ClearFields();

										await App.Instance.Alert("Tribe created successfully", "Success", "OK");

										ClearFields();
										Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Tribes));
									}
									else if (response != null && response.Status == 401)
									{
										// A 401 signs the user out without showing an alert.
										SignOut();
									}
									else if (response != null && response.Status == 111)
									{
										await App.Instance.Alert("Tribe with same name already exists.", "Alert", "OK");
									}
									else
									{
										await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
									}
								}
								else
								{
									// The id is inserted into the path, so id 42 gives
									// "/api/updategroup/42/".
									ResponseWrapper response = await new MainServices().Put<ResponseWrapper>("/api/updategroup/" + TappedTribeId + "/", data);

									if (response.Status == 200 && response.Response != null)
									{
										createEventViewModel.ClearFields();

										ClearFields();
										// Clearing the flag makes the next Done create a new tribe
										// instead of updating this one.
										isUpdateTribe = false;
										await App.Instance.Alert("Tribe updated successfully", "Success", "OK");

										Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Tribes));
									}
									else if (response != null && response.Status == 401)
									{
										SignOut();
									}
									else if (response != null && response.Status == 111)
									{
										await App.Instance.Alert("Tribe with same name already exists.", "Alert", "OK");
									}
									else
									{
										await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
									}
								}
							}
							else
								await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
						}
						catch (Exception ex)
						{
							// Any exception resets loading and the tap guard and shows an error,
							// leaving the user on the form to try again.
							IsLoading = false;
							_tapCount = 0;

							await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
						}

						// This point is reached after a success, a failure alert or the catch, so
						// the spinner and the guard are reset on every path through the try.
						IsLoading = false;
						_tapCount = 0;
					}
				}
				else
				{
					_tapCount = 0;

					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				}
			}
		}

		public async Task<bool> SearchUsersFromAPI(string searchKeyword)
		{
			try
			{
				if (SessionManager.AccessToken != null)
				{
					// The list is emptied before the call, so a failed or empty search leaves no
					// stale results from an earlier search.
					UsersList = new List<SearchUserObject>();
					// With page 1 and the keyword "ann", the request goes to ServerUrl +
					// "/api/searchuser/?page=1&search_term=ann".
					NSServiceManager.ResponseData<ServiceResponse<List<SearchUserObject>>> users = await userService.SearchUsers(App.ServerUrl + "/api/searchuser/?page=" + pageNoUser + "&search_term=" + searchKeyword);

					// An empty page counts as none found, so the page can show its "no users" text and stop paging.
					if (users.Success && users.ResponseObject != null && users.ResponseObject.Data != null && users.ResponseObject.Data.Count > 0)
					{
						UsersList = users.ResponseObject.Data;
						return true;
					}
					else
						return false;
				}
				else
					return false;
			}
			catch (Exception ex)
			{
				// Exceptions are reported as false, the same result as finding no users.
				return false;
			}
		}
	}
}
