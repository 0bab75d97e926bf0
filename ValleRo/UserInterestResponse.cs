/*
 * Wraps a single InterestActivity under the key activity, without logic.
 */
using Xamarin.Auth;
using Xamarin.Forms;

namespace ValleRo
{
    public class UserInterestResponse
    {
        public InterestActivity activity { get; set; }
    }
}
