/*
 * Chapter entry returned by StudentService.GetChapters, in the table's sort order.
 */
namespace SeltaVel.Models
{
    public class SubjectChapter
    {
        public int ChapterId { get; set; }
        public string ChapterName { get; set; }
        public string DisplayName { get; set; }
        public string FilePath { get; set; }
    }
}
