/*
 * Response model holding a token together with a board and course.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class Profile
    {
        public string Token { get; set; }
        public string Board { get; set; }
        public string Course { get; set; }
    }
}
