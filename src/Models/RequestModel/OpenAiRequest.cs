/*
 * Request fields naming the entity, course, subject and chapter for a question; each may be null.
 */
namespace SeltaVel.Models.RequestModel
{
    public class OpenAiRequest
    {
        public string? entity { get; set; }

        public string? course { get; set; }

        public string? subject { get; set; }

        public string? chapter { get; set; }

        public string? question { get; set; }
    }
}
