/*
 * Response shape pairing a question with its answer, plus a status, comments and an execution
 * time.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class OpenAiResponse
    {
        public string status { get; set; }

        public string comments { get; set; }

        public string question { get; set; }

        public string answer { get; set; }

        public DateTime executionTime { get; set; }
    }
}
