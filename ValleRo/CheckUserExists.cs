/*
 * Plain data types for the account and notification calls. Their property names are spelled like
 * the server's snake_case JSON keys, so Newtonsoft can map them by name without attributes. Some
 * types are replies, such as sign-up, sign-in, reset tokens, status messages and notification
 * counts. Others are request bodies, such as location and profile updates, verification and
 * password reset. Fields typed object take whatever JSON value arrives, so callers must check the
 * runtime type before using them.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace ValleRo
{
	/// <summary>
	/// Custon sign up user response.
	/// Here it will store the response we got while registering
	/// </summary>
	public class CustonSignUpUserResponse
	{
		public int id { get; set; }
		public string email { get; set; }
		public string firstname { get; set; }
		public object lastname { get; set; }
		public string image { get; set; }
		public object city { get; set; }
		public object state { get; set; }
		public object country { get; set; }
		public object fb_id { get; set; }
		public object google_id { get; set; }
		public DateTime date_joined { get; set; }
		public bool is_active { get; set; }
		public string mobile { get; set; }
		public int registration_platform { get; set; }
		public string access_token { get; set; }
		public object last_login { get; set; }
		public string password { get; set; }
	}

	/// <summary>
	/// Unlike the sign-up type, this one types city, state and country as strings. It also carries
	/// the user's free-time entries as a nested list.
	/// </summary>
	public class SignInUserResponse
	{
		public int id { get; set; }
		public string meetup_id { get; set; }
		public string email { get; set; }
		public object fb_id { get; set; }
		public object google_id { get; set; }
		public string device_id { get; set; }
		public string device_token { get; set; }
		public int device_type { get; set; }
		public string access_token { get; set; }
		public string firstname { get; set; }
		public object lastname { get; set; }
		public string city { get; set; }
		public string state { get; set; }
		public string country { get; set; }
		public List<FreeTimeEventResponse> user_free_time { get; set; }
	}

	/// <summary>
	/// Reset-token record holding the token, its creation, expiry and update times, and the id of
	/// the user it belongs to.
	/// </summary>
	public class ForgotPasswordResponse
	{
		public int id { get; set; }
		public string token { get; set; }
		public DateTime create_date { get; set; }
		public DateTime expiration_date { get; set; }
		public DateTime update_date { get; set; }
		public int user { get; set; }
	}

	/// <summary>
	/// A status code and message pair returned by the verification calls.
	/// </summary>
	public class VerifyUserResponse
	{
		public int status { get; set; }
		public string message { get; set; }
	}

	public class UpdateUserLocation
	{
		public string city { get; set; }
		public string country { get; set; }
		public string state { get; set; }
	}

	public class CheckUserResponse
	{
		public string email { get; set; }
	}

	/// <summary>
	/// Request body pairing a verification token with the numeric user id.
	/// </summary>
	public class VerifyingUser
	{
		public string token { get; set; }
		public int user { get; set; }
	}

	public class ChangePasswordResponse
	{
		public string details { get; set; }
	}

	/// <summary>
	/// Password reset body holding the new password, its confirmation and the target user id.
	/// </summary>
	public class ResetPasswordUser
	{
		public string password { get; set; }
		public string confirm_password { get; set; }
		public int user { get; set; }
	}

	/// <summary>
	/// Unlike the snake_case wire types around it, this type uses PascalCase names and keeps the
	/// date as text.
	/// </summary>
	public class NotificationDetail
	{
		public string NotificationMessage { get; set; }

		public string NotificationDate { get; set; }

		public int EventId { get; set; }

		public int GroupId { get; set; }

		public string NotificationTitle { get; set; }
	}

	public class NotificationCount
	{
		public int notification_count { get; set; }
	}

	/// <summary>
	/// A notification record holding the ids of the user, event and attendee group it refers to,
	/// along with its send status and timestamps.
	/// </summary>
	public class NotificationResponseObject
	{
		public int id { get; set; }
		public string title { get; set; }
		public string message { get; set; }
		public int sent_status { get; set; }
		public DateTime sent_date { get; set; }
		public DateTime create_date { get; set; }
		public DateTime modify_date { get; set; }
		public int user { get; set; }
		public int event_id { get; set; }
		public int attendeegroup_id { get; set; }
	}

	/// <summary>
	/// An envelope pairing a payload with an integer status, the same shape used by
	/// UpdateUserResponse and UserDetailResponse.
	/// </summary>
	public class NotificationCountResponse
	{


		public NotificationCount response { get; set; }

		public int status { get; set; }
	}

	/// <summary>
	/// Profile update body: the user's location plus two flags for whether the email and mobile
	/// number are displayed.
	/// </summary>
	public class UserInfoUpdate
	{
		public string city { get; set; }
		public string state { get; set; }
		public string country { get; set; }
		public bool is_email_display { get; set; }
		public bool is_mobile_display { get; set; }
	}

	public class UpdateUserResponse
	{
		public UpdateUserObject response { get; set; }

		public int status { get; set; }
	}
}
