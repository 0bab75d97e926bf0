/*
 * Abstracts asynchronous calls that fetch an access token and Google, Meetup or Facebook profile
 * data; only the Facebook call takes an Xamarin.Auth account.
 */
using NSServiceManager;
using Xamarin.Auth;

namespace ValleRo
{
    public interface ICommonService
    {
        System.Threading.Tasks.Task<ResponseData<Token>> GetAccessToken();

        System.Threading.Tasks.Task<ResponseData<GooglelUserDetails>> GetGoogleProfile();
        System.Threading.Tasks.Task<ResponseData<MeetupLoggedInUser>> GetMeetupMember();
        System.Threading.Tasks.Task<SocialUserDetails> GetFacebookMember(Account account);
    }
}
