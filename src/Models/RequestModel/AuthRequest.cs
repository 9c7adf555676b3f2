/*
 * Request body carrying a mobile number and an otp string.
 */
namespace SeltaVel.Models.RequestModel
{
    public class AuthRequest
    {
        public string mobile { get; set; }
        public string otp { get; set; }
    }
}
