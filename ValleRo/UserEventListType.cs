/*
 * Picks one of two event lists; converting from UserDetails needs an explicit cast.
 */
namespace ValleRo
{
    public enum UserEventListType
    {
        RSVPEvents, 
        MyEvents
    }
}
