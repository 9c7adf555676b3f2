/*
 * Subject record built by UserService.GetSubjectList, which fills only Id, Name and DisplayName;
 * IsActive and the audit fields keep their defaults.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SeltaVel.Models
{
    public class SubjectMaster : BaseClass
    {
        public bool IsActive { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CreatedBy { get; set; }

        public DateTime UpdatedDate { get; set; }

        public int ModifiedBy { get; set; }
    }
}
