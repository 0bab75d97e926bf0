/*
 * Holds one EventActivities value in a settable activity property.
 */
namespace ValleRo
{
    public class EventActivity
    {
        public EventActivities activity { get; set; }
    }
}
