/*
 * Institute record built by UserService.GetInsituteList from entity_master rows, which maps
 * entity_desc into DisplayName and leaves the audit fields unset.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SeltaVel.Models
{
    public class EntityMaster : BaseClass
    {
        public bool IsActive { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CreatedBy { get; set; }

        public DateTime UpdatedDate { get; set; }

        public int ModifiedBy { get; set; }
    }
}
