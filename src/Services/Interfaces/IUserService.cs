/*
 * Contract for the lookup lists behind UserController, narrowed by institute, class, or token and
 * mobile.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SeltaVel.Models;

namespace SeltaVel.Services.Interfaces
{
    public interface IUserService
    {
        Task<List<EntityMaster>> GetInsituteList();
        Task<List<CourseMaster>> GetClassList(string institute);
        Task<List<SubjectMaster>> GetSubjectList(string optClass);
        Task<List<ProductVideo>> GetVideoList();
        Task<List<Account>> GetAccount(string token, string mobile);
    }
}
