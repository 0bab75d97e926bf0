namespace ValleRo
{
    /// <summary>
    /// Member of a group detail reply (GroupUserObject.user_info, SimilarGroupDetailObject.users).
    /// </summary>
    public class UserInfoObject : UserDetailObject
    {
    }

    /// <summary>
    /// A member's interest (UserActivityObject.activity).
    /// </summary>
    public class InnerActivityObject : InterestActivity
    {
    }

    /// <summary>
    /// A group's interest (GroupActivityObject.activity).
    /// </summary>
    public class InnerGroupActivityObject : InterestActivity
    {
    }

    /// <summary>
    /// Member of a similar-interest group detail (SimilarInterestGroup.users).
    /// </summary>
    public class SimilarInterestGroupUser : UserInfoObject
    {
    }

    /// <summary>
    /// Activity4.activity.
    /// </summary>
    public class Activity2 : InterestActivity
    {
    }
}
