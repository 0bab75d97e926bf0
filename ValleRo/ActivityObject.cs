namespace ValleRo
{
    /// <summary>
    /// A user's interest (Activities.activity in the user detail and search replies).
    /// </summary>
    public class ActivityObject : InterestActivity
    {
    }
}
