/*
 * Holds one student account row that UserService.GetAccount reads from the database.
 */
namespace SeltaVel.Models
{
    public class Account
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string mobile { get; set; }
        public string subjects { get; set; }
    }
}
