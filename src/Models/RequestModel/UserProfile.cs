/*
 * Request model grouping a name, email, mobile number and Otp value.
 */
namespace SeltaVel.Models.RequestModel
{
    public class UserProfile
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Otp { get; set; }
    }
}
