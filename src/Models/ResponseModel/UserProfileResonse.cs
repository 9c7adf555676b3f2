/*
 * Response model carrying a key, a name and a learningClass value.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class UserProfileResonse
    {
        public string key { get; set; }
        public string name { get; set; }
        public string learningClass { get; set; }
    }
}
