namespace ValleRo
{
    /// <summary>
    /// Reply body of /api/tribememberadd/; only the envelope's status is read, so no fields.
    /// </summary>
    public class CustomServiceResponse
    {
    }
}
