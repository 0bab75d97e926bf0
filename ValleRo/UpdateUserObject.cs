namespace ValleRo
{
    /// <summary>
    /// The user as /api/updateuser/ returns it (UpdateUserResponse.response).
    /// </summary>
    public class UpdateUserObject : UserDetailObject
    {
    }
}
