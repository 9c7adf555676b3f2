/*
 * Serves lookup lists: active institutes, the courses of an institute, the subjects of a course,
 * product videos, and the accounts fetched by mobile and token. Each method builds a query, runs
 * it through DBHelper into a DataTable, and copies the needed columns into a model list by hand.
 * Name filters are compared in lower case on both sides, so callers may pass any casing. Apart
 * from the injected helper, no method keeps state between calls, and none returns null; missing
 * data gives an empty list.
 */
using System.Data;
using SeltaVel.Models;
using SeltaVel.Models.RequestModel;
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Services
{
    public class UserService : IUserService
    {
        private readonly DBHelper _helper;

        public UserService(DBHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Returns every active institute; the empty dictionary is passed because the query has no
        /// parameters.
        /// </summary>
        public async Task<List<EntityMaster>> GetInsituteList()
        {
            var institueList = new List<EntityMaster>();
            string sSql = "select * from entity_master where is_active = true;";
            Dictionary<string, string> strParams = new Dictionary<string, string>();

            DataTable dt = await _helper.SqlExecuteReaderText(sSql, strParams);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // entity_desc, not a display_name column, fills DisplayName.
                    var institue = new EntityMaster
                    {
                        Id = Convert.ToInt32(dr["entity_id"]),
                        Name = Convert.ToString(dr["entity_name"]),
                        DisplayName = Convert.ToString(dr["entity_desc"]),
                        IsActive = Convert.ToBoolean(dr["is_active"])
                    };
                    institueList.Add(institue);
                }
            }

            return institueList;
        }

        /// <summary>
        /// Lists the active courses of one active institute, which is found by its entity_name.
        /// </summary>
        public async Task<List<CourseMaster>> GetClassList(string institute)
        {
            var classList = new List<CourseMaster>();
            string sSql = "select CM.* from course_master CM " +
                          "  INNER JOIN entity_master EM " +
                              "      ON EM.entity_id = CM.entity_id and EM.is_active = true " +
                          "WHERE LOWER(EM.entity_name) = @institute and CM.is_active = true";
            Dictionary<string, string> strParams = new Dictionary<string, string>();
            // Lowered here and matched against LOWER(entity_name), so "Abc" and "ABC" find the
            // same institute; a null institute throws before the query runs.
            strParams.Add("@institute", institute.ToLower());

            DataTable dt = await _helper.SqlExecuteReaderText(sSql, strParams);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Audit fields such as CreatedDate stay at their defaults, since the mapping
                    // reads only four columns.
                    var course = new CourseMaster
                    {
                        Id = Convert.ToInt32(dr["course_id"]),
                        Name = Convert.ToString(dr["course_name"]),
                        DisplayName = Convert.ToString(dr["display_name"]),
                        IsActive = Convert.ToBoolean(dr["is_active"])
                    };
                    classList.Add(course);
                }
            }

            return classList;
        }

        /// <summary>
        /// Lists the subjects of a course from view_user_subject_list, limited to rows whose
        /// subject_status is true.
        /// </summary>
        public async Task<List<SubjectMaster>> GetSubjectList(string optClass)
        {
            var subjects = new List<SubjectMaster>();

            // The view's subject_display_name is aliased to display_name so that the row mapping
            // below can read it under that name.
            string sSql = "select subject_id, subject_name, subject_display_name as display_name from public.view_user_subject_list " +
                            "where LOWER(course_name) = @course_id and subject_status = true";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            // The @course_id parameter carries the lowercased course name, which is matched
            // against LOWER(course_name).
            sqlCommand.Parameters.Add("@course_id", NpgsqlTypes.NpgsqlDbType.Text).Value = optClass.ToLower();

            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var subject = new SubjectMaster
                    {
                        Id = Convert.ToInt32(dr["subject_id"]),
                        Name = Convert.ToString(dr["subject_name"]),
                        DisplayName = Convert.ToString(dr["display_name"])
                    };
                    subjects.Add(subject);
                }
            }

            return subjects;
        }

        /// <summary>
        /// Returns all active product videos without any ordering.
        /// </summary>
        public async Task<List<ProductVideo>> GetVideoList()
        {
            var videos = new List<ProductVideo>();

            string sSql = "select * from product_videos where is_active = true";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);

            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var videoLink = new ProductVideo
                    {
                        Id = Convert.ToInt32(dr["video_id"]),
                        HeaderContent = Convert.ToString(dr["header_content"]),
                        ShortContent = Convert.ToString(dr["short_content"]),
                        LongContent = Convert.ToString(dr["long_content"]),
                        VideoUrl = Convert.ToString(dr["video_path"]),
                        IsActive = Convert.ToBoolean(dr["is_active"]),
                        Timestamp = Convert.ToDateTime(dr["created_on"])
                    };
                    videos.Add(videoLink);
                }
            }

            return videos;
        }

        /// <summary>
        /// A null mobile or token is sent as an empty string, so the database function always
        /// receives text values. Only the token of an active student on that mobile gets its accounts.
        /// </summary>
        public async Task<List<Account>> GetAccount(string token, string mobile)
        {
            var accounts = new List<Account>();

            string sSql = "Select * from public.get_student_accounts(@mobile, @token)";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@mobile", NpgsqlTypes.NpgsqlDbType.Text).Value = mobile ?? string.Empty;
            sqlCommand.Parameters.Add("@token", NpgsqlTypes.NpgsqlDbType.Text).Value = token ?? string.Empty;

            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row from get_student_accounts becomes one Account, with its subjects
                    // column kept as a single string.
                    var accountInfo = new Account
                    {
                        first_name = Convert.ToString(dr["first_name"]),
                        last_name = Convert.ToString(dr["last_name"]),
                        subjects = Convert.ToString(dr["subjects"]),
                        mobile = Convert.ToString(dr["mobile"])
                    };

                    accounts.Add(accountInfo);
                }
            }

            return accounts;
        }
    }
}
