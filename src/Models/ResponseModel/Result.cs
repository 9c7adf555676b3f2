/*
 * Response model whose only member is a single data string.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class Result
    {
        public string data { get; set; }
    }
}
