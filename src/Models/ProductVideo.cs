/*
 * Video entry filled by UserService.GetVideoList from product_videos rows, with video_path mapped
 * to VideoUrl and created_on to Timestamp.
 */
namespace SeltaVel.Models
{
    public class ProductVideo
    {
        public int Id { get; set; }
        public string HeaderContent { get; set; }
        public string ShortContent { get; set; }
        public string LongContent { get; set; }
        public string VideoUrl { get; set; }
        public bool IsActive { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
