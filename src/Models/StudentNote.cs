/*
 * Note read by StudentService.GetNotes and written by AddNote; their hand-written row mapping does
 * not use the Column attribute naming is_active.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace SeltaVel.Models
{
    public class StudentNote
    {
        public int NoteId { get; set; }

        public string ContentHeader { get; set; }

        public string Content { get; set; }

        public DateTime CreatedOn { get; set; }

        [Column("is_active")]
        public bool IsActive { get; set; }
    }
}
