/*
 * Contract for starting sign-in by mobile and verifying OTP.
 */
using System.Threading.Tasks;

namespace SeltaVel.Services.Interfaces
{
    public interface IAuthService
    {
        Task<object> Authenticate(string mobile);
        Task<object> VerifyOtp(string mobile, string otp);
    }
}
