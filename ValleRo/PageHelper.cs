using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Shared helpers and values handed between pages and view models.
    /// </summary>
    public static class PageHelper
    {
        // Sign-out's notification blob: BlobUri + Container + file + NotifcationSuffix + AccessToken.
        public static string BlobUri { get; set; }
        public static string Container { get; set; }
        public static string AccessToken { get; set; }
        public static string NotifcationSuffix { get; set; } = string.Empty;

        // Results of a group or tribe create/update, for the page shown next.
        public static string AddGroupSuccess { get; set; }
        public static string AddGroupName { get; set; }
        public static IList<UserInfo> AddGroupUsers { get; set; }
        public static string AddTribeSuccess { get; set; }
        public static string AddTribeName { get; set; }
        public static IList<UserInfo> AddTribeUsers { get; set; }
        public static List<InterestActivity> AddEventIntrests { get; set; }

        public static string ContactUsName { get; set; }
        public static string ContactUsEmail { get; set; }
        public static string ContactUsMessage { get; set; }
        public static string EventCancelMessage { get; set; }

        public static bool IsLoadDeleteDialogVisible { get; set; }
        public static List<IndividualGrp> IndividualGroupDetails { get; set; } = new List<IndividualGrp>();
        public static MultiSelectListView GroupsListView { get; set; }

        static INavigation navigation;
        /// <summary>
        /// The app's current navigation unless one was set.
        /// </summary>
        public static INavigation Navigation
        {
            get
            {
                if (navigation != null)
                    return navigation;
                if (Application.Current == null || Application.Current.MainPage == null)
                    return null;
                return Application.Current.MainPage.Navigation;
            }
            set { navigation = value; }
        }

        public static Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        #region Images
        // Images shipped with the app; these names are returned unchanged.
        static readonly HashSet<string> bundledImages = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "defaultProfileImage.png", "eventDefaultImage.png", "smartGroup.png", "AddGroup.png",
            "interestBg.png", "yourInterestBg.png", "selectedInterest.png"
        };

        public static string GetUserImage(string name)
        {
            return GetImage(name, p => p.user_profile, "defaultProfileImage.png");
        }

        public static string GetGroupImage(string name)
        {
            return GetImage(name, p => p.groups, "defaultProfileImage.png");
        }

        public static string GetEventImage(string name)
        {
            return GetImage(name, p => p.events, "eventDefaultImage.png");
        }

        public static string GetInterestImage(string name)
        {
            return GetImage(name, p => p.interests, name);
        }

        /// <summary>
        /// Public S3 URL (path style) of a stored image: {s3_host}/{s3_bucket}/{images_path.X}/{name},
        /// the key AWSServices.UploadAWSFile writes. URLs and bundled names come back unchanged, so
        /// a second call is harmless; an empty name gives the fallback.
        /// </summary>
        static string GetImage(string name, Func<AwsImagesPath, string> folder, string fallback)
        {
            if (string.IsNullOrWhiteSpace(name))
                return fallback;
            if (name.Contains("://") || bundledImages.Contains(name))
                return name;
            var details = App.AWSCurrentDetails == null ? null : App.AWSCurrentDetails.response;
            if (details == null || string.IsNullOrEmpty(details.s3_host) || details.images_path == null)
                return name;
            var host = details.s3_host.TrimEnd('/');
            if (!host.Contains("://"))
                host = "https://" + host;
            var url = host;
            if (!string.IsNullOrEmpty(details.s3_bucket))
                url += "/" + details.s3_bucket.Trim('/');
            var path = folder(details.images_path);
            if (!string.IsNullOrEmpty(path))
                url += "/" + path.Trim('/');
            return url + "/" + name.TrimStart('/');
        }
        #endregion

        /// <summary>
        /// Titles of the first max interests, comma separated.
        /// </summary>
        public static string BindIntrest(ObservableCollection<Help> interests, int max)
        {
            if (interests == null)
                return string.Empty;
            return string.Join(", ", interests.Take(max).Select(i => i.Title));
        }

        public static byte[] ReadFully(Stream input)
        {
            using (var memory = new MemoryStream())
            {
                input.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Keeps letters, digits, '.' and '_' (e.g. an email turned into a blob name).
        /// </summary>
        public static string RemoveSpecialCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return Regex.Replace(text, "[^a-zA-Z0-9_.]+", string.Empty);
        }
    }
}
