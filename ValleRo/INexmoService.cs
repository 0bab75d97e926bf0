/*
 * Declares four asynchronous calls, each taking a Nexmo object and returning a response type
 * nested inside Nexmo.
 */
using System.Threading.Tasks;

namespace ValleRo
{
    public interface INexmoService
    {
        Task<Nexmo.MobileVerificationResponse> SendSMS(Nexmo nexmo);
        Task<Nexmo.RequestValidationresponse> ValidatePin(Nexmo nexmo);
        Task<Nexmo.RequestStatusResponse> RequestStatus(Nexmo nexmo);
        Task<Nexmo.RequestControlResponse> ControlRequest(Nexmo nexmo);
    }
}
