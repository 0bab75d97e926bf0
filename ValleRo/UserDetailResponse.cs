/*
 * Types for the user-detail reply. The envelope's response is a list of user objects. Each object
 * holds profile fields, display flags, free-time entries, an attended-event count and a list of
 * activity wrappers.
 */
using System;
using System.Collections.Generic;

namespace ValleRo
{
	/// <summary>
	/// Wraps a single ActivityObject under the key activity, matching one element of the activities
	/// list.
	/// </summary>
	public class Activities
	{
		public ActivityObject activity { get; set; }
	}

	public class UserDetailObject
	{
		public int id { get; set; }
		public string email { get; set; }
		public string firstname { get; set; }
		public string lastname { get; set; }
		public string image { get; set; }
		public string city { get; set; }
		public string state { get; set; }
		public string country { get; set; }
		public object fb_id { get; set; }
		public object google_id { get; set; }
		public DateTime date_joined { get; set; }
		public bool is_active { get; set; }
		public string mobile { get; set; }
		public int registration_platform { get; set; }
		public string last_login { get; set; }
		public string password { get; set; }
		public bool notification_status { get; set; }
		public List<FreeTimeEventResponse> user_free_time { get; set; }
		public int attendeed_event_count { get; set; }
		public List<Activities> activities { get; set; }
		public bool is_email_display { get; set; }
		public bool is_mobile_display { get; set; }
	}

	public class UserDetailResponse
	{
		public List<UserDetailObject> response { get; set; }

		public int status { get; set; }
	}
}
