/*
 * Names four kinds of user detail, numbered zero to three in declared order.
 */
namespace ValleRo
{
    public enum UserDetails
    {
        RSVPEvents,
        MyEvents,
        Intrests,
        MyGroups
    }
}
