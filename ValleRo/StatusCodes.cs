/*
 * Status values; 200, 400 and 401 match the HTTP codes, while Default is zero.
 */
namespace ValleRo
{
    public enum StatusCodes
    {
        Default = 0,
        Ok = 200,
        Error = 400,
        AuthenticationCredentialsMissing = 401
    }
}
