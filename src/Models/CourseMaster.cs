/*
 * Course record built from course_master rows by UserService.GetClassList, which fills only Id,
 * Name, DisplayName and IsActive and leaves the audit fields at their defaults.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SeltaVel.Models
{
    public class CourseMaster : BaseClass
    {
        public bool IsActive { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CreatedBy { get; set; }

        public DateTime UpdatedDate { get; set; }

        public int ModifiedBy { get; set; }
    }
}
