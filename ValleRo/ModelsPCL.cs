/*
 * Declares enums for event list kinds, group menus, event types, font faces and the active page.
 */
namespace ValleRo
{
    public enum EventListType
    {
        AllEvents,
        RecommendedEvents,
        FreeTimeEvents,
        SimilarInterestGroups
    }

    public enum GroupsMenu
    {
        SimilarGroups,
        CustomGroups,
        SuggestedGroups,
        /// <summary>
        /// SmartGroup and Joined share SimilarGroups' value 0, so comparisons or switch cases
        /// cannot tell these three apart.
        /// </summary>
        SmartGroup = SimilarGroups,
        Joined = SimilarGroups
    }

    public enum EventType
    {
        First,
        Second, 
        Third
    }

    public enum FontFace
    {
        NewYork1960,
        London1960
    }

    public enum ActivePage
    {
        Discover,
        Profile,
        Create,
        Tribes, 
        Groups,
        None
    }
}
