/*
 * Request model whose single field carries a mobile number as text.
 */
namespace SeltaVel.Models.RequestModel
{
    public class Auth_Params
    {
        public string Mobile { get; set; }
    }
}
