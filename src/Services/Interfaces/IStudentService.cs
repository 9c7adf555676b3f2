/*
 * Contract behind StudentController. Most members take the caller's token to scope subjects, notes
 * and keywords. Chapters are looked up by course and subject alone. Add and delete operations
 * report success as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SeltaVel.Models;
using SeltaVel.Models.RequestModel;
using SeltaVel.Models.ResponseModel;

namespace SeltaVel.Services.Interfaces
{
    public interface IStudentService
    {
        Task<List<SubjectResponse>> GetSubjects(string token);
        Task<bool> AddSubjectDetail(string token, string subjects);
        Task<List<StudentNote>> GetNotes(string token);
        Task<bool> AddNote(string token, StudentNote note);
        Task<bool> DeleteNote(string token, int noteId);
        Task<List<SubjectChapter>> GetChapters(string course, string subject);
        Task<List<Params>> GetKeywords(string token, string entity, string course, string subject);
        Task<bool>  GetSearchByKeyword(string token, string key, string searchText);
    }
}
