/*
 * Subject row from StudentService.GetSubjects; Status is true when the student has picked it.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class SubjectResponse
    {
        public int Id { get; set; }
        public string Course { get; set; }
        public string Subject { get; set; }
        public bool Status { get; set; }
    }
}
