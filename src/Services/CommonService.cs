/*
 * Turns a student's token into a numeric student id by looking up the active student_master row
 * whose unique_key equals it. StudentService.AddNote calls it before inserting and treats a
 * returned 0 as no signed-in student.
 */
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Services
{
    public class CommonService : ICommonService
    {
        private readonly DBHelper _helper;

        public CommonService(DBHelper helper)
        {
            _helper = helper;
        }

        public async Task<int> GetLoggedInUser(string token)
        {
            int studentId = 0;
            string sSql = "select student_id from student_master WHERE is_active = true and unique_key = @Token";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@Token", NpgsqlTypes.NpgsqlDbType.Text).Value = token;
            var result = await _helper.SqlExecuteScaler(sqlCommand);
            // A null scalar leaves the id at 0.
            if (result != null)
            {
                studentId = Convert.ToInt32(result);
            }

            return studentId;
        }
    }
}
