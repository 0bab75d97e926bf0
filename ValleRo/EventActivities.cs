namespace ValleRo
{
    /// <summary>
    /// An event's interest (EventActivity.activity).
    /// </summary>
    public class EventActivities : InterestActivity
    {
    }
}
