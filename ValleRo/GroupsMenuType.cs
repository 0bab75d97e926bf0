namespace ValleRo
{
    /// <summary>
    /// Older names for GroupsMenu values; "your groups" are the similar-interest groups.
    /// </summary>
    public static class GroupsMenuType
    {
        public const GroupsMenu YourGroups = GroupsMenu.SimilarGroups;
    }
}
