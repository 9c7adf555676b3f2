/*
 * Contract mapping a token string to an integer logged-in user.
 */
using System.Threading.Tasks;


namespace SeltaVel.Services.Interfaces
{
    public interface ICommonService
    {
        Task<int> GetLoggedInUser(string token);
    }
}
