/*
 * Plain data holders for group details with no logic of their own: a group detail carries an id,
 * name, image and lists of wrapped users and activities, while the similar-group types list their
 * users directly.
 */
using System.Collections.Generic;

namespace ValleRo
{
    public class UserActivityObject
    {
        public InnerActivityObject activity { get; set; }
    }

    public class GroupUserObject
    {
        public UserInfoObject user_info { get; set; }
    }

    public class GroupActivityObject
    {
        public InnerGroupActivityObject activity { get; set; }
    }

    public class GroupDetailObject
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        /// <summary>
        /// Neither list has an initializer, so users and activities stay null unless set.
        /// </summary>
        public List<GroupUserObject> users { get; set; }
        public List<GroupActivityObject> activities { get; set; }
    }

    public class SimilarGroupDetailObject
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public List<UserInfoObject> users { get; set; }
    }


    public class Activity4
    {
        public Activity2 activity { get; set; }
    }

    public class SimilarInterestGroup
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public List<SimilarInterestGroupUser> users { get; set; }
    }

    public class SimilarInterestGroupDetailResponse
    {
        /// <summary>
        /// Pairs the list of groups with an integer status that nothing here checks.
        /// </summary>
        public List<SimilarInterestGroup> response { get; set; }
        public int status { get; set; }
    }
}
