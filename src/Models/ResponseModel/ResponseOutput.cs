/*
 * Generic response wrapper that puts a status and message around a payload of type T.
 */
namespace SeltaVel.Models.ResponseModel
{
    public class ResponseOutput<T>
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
