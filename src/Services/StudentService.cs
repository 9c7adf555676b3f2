/*
 * Reads and changes a student's subjects, notes, chapters and keywords in PostgreSQL through the
 * shared DBHelper. Most methods identify the student inside the SQL by joining student_master on
 * unique_key = token, so an unknown or inactive token yields no rows. AddNote instead asks
 * ICommonService for the numeric id first and stops when that id is 0. Queries run either as an
 * NpgsqlCommand with typed parameters or as text plus a string dictionary, and each reader result
 * comes back as a DataTable mapped row by row into model objects. Writes go to student_notes
 * directly or to stored procedures invoked with CALL.
 */
using System.Data;
using System.Diagnostics.Metrics;
using SeltaVel.Models;
using SeltaVel.Models.ResponseModel;
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Services
{
    public class StudentService : IStudentService
    {
        private readonly DBHelper _helper;
        /// <summary>
        /// Used only by AddNote, to turn the token into a student id.
        /// </summary>
        private readonly ICommonService _commonService;
        private readonly IHttpClientFactory _httpClientFactory;

        public StudentService(DBHelper helper, ICommonService commonService, IHttpClientFactory httpClientFactory)
        {
            _helper = helper;
            _commonService = commonService;
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Lists every active subject of each active course the student is enrolled in, with Status
        /// telling whether the student has an active pick for that subject.
        /// </summary>
        public async Task<List<SubjectResponse>> GetSubjects(string token)
        {
            var subjects = new List<SubjectResponse>();
            // The left join keeps subjects the student has not picked; for those, map_subject_id
            // comes back as NULL.
            string sSql = "select sub.subject_id, sub.category, CM.display_name as course, sub.display_name as subject_name, stu_sub_map.subject_id, stu_sub_map.subject_id as map_subject_id " +
                            "from student_master S " +
                              "   inner join student_course_map SM " +
                                  "       on S.student_id = SM.student_id and SM.is_active = true " +
                              "  inner join course_master CM " +
                                  "       on SM.course_id = CM.course_id and CM.is_active = true " +
                              "  inner join subject_master sub " +
                                  "      on SM.course_id = sub.course_id and sub.is_active = true " +
                              "  left join student_subject_map stu_sub_map " +
                                  "      on stu_sub_map.student_id = S.student_id and sub.subject_id = stu_sub_map.subject_id and stu_sub_map.is_active = true " +
                            "where S.unique_key = @Token ";
            Dictionary<string, string> strParams = new Dictionary<string, string>();
            strParams.Add("@Token", token);
            DataTable dt = await _helper.SqlExecuteReaderText(sSql, strParams);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var subject = new SubjectResponse
                    {
                        Id = Convert.ToInt32(dr["subject_id"]),
                        Course = Convert.ToString(dr["course"]),
                        Subject = Convert.ToString(dr["subject_name"]),
                    };

                    // Convert.ToString turns a database NULL into an empty string, so an unpicked
                    // subject gets Status false and a picked one gets true.
                    if (string.IsNullOrEmpty(Convert.ToString(dr["map_subject_id"])))
                    {
                        subject.Status = false;
                    }
                    else
                    {
                        subject.Status = true;
                    }
                    subjects.Add(subject);
                }
            }

            // An unknown token or a student without courses yields an empty list, not null.
            return subjects;
        }

        /// <summary>
        /// Sends the subject list and the token to usp_student_addsubject in a single call.
        /// </summary>
        public async Task<bool> AddSubjectDetail(string token, string subjects)
        {
            // Rejecting null or empty input here also keeps the Substring below from throwing on
            // an empty string.
            if (string.IsNullOrEmpty(subjects))
            {
                throw new ArgumentException("Subjects must be provided");
            }

            // Drops the last character, so callers end the list with one extra character; for
            // example "4,7," is sent as "4,7", and a one-character input becomes empty.
            subjects = subjects.Substring(0, subjects.Length - 1);
            var sqlCommand = new Npgsql.NpgsqlCommand("CALL public.usp_student_addsubject(@p_subjects, @p_token)");
            sqlCommand.Parameters.Add("@p_subjects", NpgsqlTypes.NpgsqlDbType.Text).Value = subjects;
            sqlCommand.Parameters.Add("@p_token", NpgsqlTypes.NpgsqlDbType.Text).Value = token;

            // Any database error propagates, so true only means the call returned.
            await _helper.SqlExecuteNonQuery(sqlCommand);

            return true;
        }

        /// <summary>
        /// Returns the active notes of the active student matched by token; the query has no ORDER
        /// BY, so the order is whatever the database returns.
        /// </summary>
        public async Task<List<StudentNote>> GetNotes(string token)
        {
            var notes = new List<StudentNote>();
            string sSql = "select SN.note_id, SN.content_header, SN.content_text, SN.timestamp from student_notes SN " +
                          " INNER JOIN student_master SM " +
                              "     ON SM.student_id = SN.student_id " +
                            "WHERE SM.unique_key = @Token  and SM.is_active = true and SN.is_active = true";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@Token", NpgsqlTypes.NpgsqlDbType.Text).Value = token;
            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // IsActive is not read from the row and keeps its default; content_text maps
                    // to Content and timestamp maps to CreatedOn.
                    var note = new StudentNote
                    {
                        NoteId = Convert.ToInt32(dr["note_id"]),
                        ContentHeader = Convert.ToString(dr["content_header"]),
                        Content = Convert.ToString(dr["content_text"]),
                        CreatedOn = Convert.ToDateTime(dr["timestamp"])
                    };
                    notes.Add(note);
                }
            }

            return notes;
        }

        /// <summary>
        /// Stores a note for the student resolved from the token. An unknown token yields student
        /// id 0, which is not signed in: nothing is stored and false comes back.
        /// </summary>
        public async Task<bool> AddNote(string token, StudentNote note)
        {
            // The id must be resolved first, because the insert needs the numeric student_id
            // rather than the token.
            int studentId = await _commonService.GetLoggedInUser(token);
            if (studentId == 0)
            {
                return false;
            }
            // Only the header and body come from the note: the database stamps CURRENT_TIMESTAMP
            // and marks the row active, so NoteId and CreatedOn on the input are ignored.
            string sSql = "insert into student_notes(student_id, content_header, content_text, timestamp, is_active) " +
                            " values(@student_id, @content_header, @content_body, CURRENT_TIMESTAMP, true)";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@student_id", NpgsqlTypes.NpgsqlDbType.Integer).Value = studentId;
            sqlCommand.Parameters.Add("@content_header", NpgsqlTypes.NpgsqlDbType.Text).Value = note.ContentHeader;
            sqlCommand.Parameters.Add("@content_body", NpgsqlTypes.NpgsqlDbType.Text).Value = note.Content;
            await _helper.SqlExecuteNonQuery(sqlCommand);

            return true;
        }

        /// <summary>
        /// Calls the delete procedure for the note, passing the token alongside the note id.
        /// </summary>
        public async Task<bool> DeleteNote(string token, int noteId)
        {
            // Nothing is checked here; both the note id and the token go straight to the
            // procedure.
            string sSql = "CALL public.usp_student_deletenote(@p_note_id, @p_token)";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@p_note_id", NpgsqlTypes.NpgsqlDbType.Integer).Value = noteId;
            sqlCommand.Parameters.Add("@p_token", NpgsqlTypes.NpgsqlDbType.Text).Value = token;
            await _helper.SqlExecuteNonQuery(sqlCommand);

            // True comes back whenever the call completes without an exception.
            return true;
        }

        /// <summary>
        /// Lists the active chapters of a course and subject, ordered by sort_order.
        /// </summary>
        public async Task<List<SubjectChapter>> GetChapters(string course, string subject)
        {
            var subjectChapters = new List<SubjectChapter>();
            // ILIKE ignores case on both sides, and any % or _ inside course or subject acts as a
            // pattern wildcard.
            string sSql = "SELECT chapter_id, chapter_name, display_name, file_path FROM subject_chapters WHERE is_active = true AND course_name ILIKE @course_name AND subject_name ILIKE @subject_name Order by sort_order asc";

            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            // A null course or subject throws NullReferenceException here, before any query runs.
            sqlCommand.Parameters.Add("@course_name", NpgsqlTypes.NpgsqlDbType.Text).Value = course.ToLower();
            sqlCommand.Parameters.Add("@subject_name", NpgsqlTypes.NpgsqlDbType.Text).Value = subject.ToLower();
            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var subjectChpater = new SubjectChapter
                    {
                        ChapterId = Convert.ToInt32(dr["chapter_id"]),
                        ChapterName = Convert.ToString(dr["chapter_name"]),
                        DisplayName = Convert.ToString(dr["display_name"]),
                        FilePath = Convert.ToString(dr["file_path"])
                    };
                    subjectChapters.Add(subjectChpater);
                }
            }

            return subjectChapters;
        }

        /// <summary>
        /// for fetching keyword for query generation 
        /// </summary>
        public async Task<List<Params>> GetKeywords(string token, string entity, string course, string subject)
        {
            // Keeps only keywords whose entity, course and subject names all match.
            var keywords = new List<Params>();
            // LOWER on the columns together with ToLower on the inputs makes each comparison exact
            // but case-insensitive, so "Math" finds a row stored as "MATH".
            string sSql = "select keyword_id, keyword_text from keyword_context_map " +
                          " where is_active = true and LOWER(entity_name) = @p_entity_name and LOWER(course_name) = @p_course_name and LOWER(subject_name) = @p_subject_name order by sort_order asc";

            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@p_entity_name", NpgsqlTypes.NpgsqlDbType.Text).Value = entity.ToLower();
            sqlCommand.Parameters.Add("@p_course_name", NpgsqlTypes.NpgsqlDbType.Text).Value = course.ToLower();
            sqlCommand.Parameters.Add("@p_subject_name", NpgsqlTypes.NpgsqlDbType.Text).Value = subject.ToLower();
            DataTable dt = await _helper.SqlExecuteReader(sqlCommand);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Name holds the keyword id as text, and Value holds the keyword text.
                    var parms = new Params
                    {
                        Name = Convert.ToString(dr["keyword_id"]),
                        Value = Convert.ToString(dr["keyword_text"]),
                    };
                    keywords.Add(parms);
                }
            }

            // Results keep the query's sort_order, and no match gives an empty list.
            return keywords;
        }

        /// <summary>
        /// for fetching search item: true when an active student's token, the keyword id given as
        /// key and an active keyword whose text holds the search text match
        /// </summary>
        public async Task<bool> GetSearchByKeyword(string token, string key, string searchText)
        {
            // The join to student_master has no link to K, so it works only as a gate: with no
            // active student for the token, no row survives.
            string sSql = "select K.keyword_id from keyword_context_map K " +
                          " inner join student_master S on S.unique_key = @p_token and S.is_active = true " +
                          " where K.is_active = true and K.keyword_id::text = @p_key and K.keyword_text ILIKE '%' || @p_search || '%'";

            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@p_token", NpgsqlTypes.NpgsqlDbType.Text).Value = token;
            // The key is compared as text against keyword_id::text, so "7" matches id 7 but "07"
            // does not.
            sqlCommand.Parameters.Add("@p_key", NpgsqlTypes.NpgsqlDbType.Text).Value = key;
            // The SQL wraps this value in % on both sides, so it may match anywhere in
            // keyword_text, and an empty search text matches every keyword.
            sqlCommand.Parameters.Add("@p_search", NpgsqlTypes.NpgsqlDbType.Text).Value = searchText;
            // Any non-null scalar counts as found.
            return await _helper.SqlExecuteScaler(sqlCommand) != null;
        }
    }
}
