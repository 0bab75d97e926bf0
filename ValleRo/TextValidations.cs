/*
 * Accepts a non-blank address that, once trimmed, has exactly one @, no whitespace, and an inner
 * dot after the @.
 */
using System.Text.RegularExpressions;

namespace ValleRo
{
    public static class TextValidations
    {
        static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && emailPattern.IsMatch(email.Trim());
        }
    }
}
