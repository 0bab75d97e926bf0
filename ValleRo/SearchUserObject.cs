namespace ValleRo
{
    /// <summary>
    /// One row of /api/searchuser/.
    /// </summary>
    public class SearchUserObject : UserDetailObject
    {
    }
}
