/*
 * Signs students in with one-time codes. Authenticate stores a fresh six-digit code on every
 * active student row with the given mobile and sends it by SMS. VerifyOtp later matches mobile and
 * code against those same rows and returns one profile per matching student. The two calls share
 * no state in memory: only the otp column of student_master links them, so verifying succeeds only
 * after an authenticate for that mobile. Both return a ResponseOutput typed as object, with Status
 * "success" or "fail" and a message.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using SeltaVel.Models.ResponseModel;
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Services
{
    public class AuthService : IAuthService
    {
        private readonly DBHelper _helper;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IConfiguration _configuration;

        public AuthService(DBHelper helper, IHttpClientFactory httpClientFactory, IConfiguration configuration)
        {
            _helper = helper;
            _httpClientFactory = httpClientFactory;
            _configuration = configuration;
        }

        /// <summary>
        /// Stores a new random 6-digit code on the active students with that mobile and sends it to
        /// the mobile as a text message through the SMS gateway set in SmsGatewayUrl.
        /// </summary>
        public async Task<object> Authenticate(string mobile)
        {
            var output = new ResponseOutput<string>();
            // Null and empty mobiles fail here, before any database or gateway call.
            if (string.IsNullOrEmpty(mobile))
            {
                output.Status = "fail";
                output.Message = "Mobile must be provided";
                return output;
            }

            // GetInt32 excludes its upper bound, giving 0 to 999999, and D6 pads with zeros, so
            // 4821 becomes "004821"; the code is always six characters.
            string otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            string sSql = "update student_master set otp = @otp where mobile = @mobile and is_active = true";
            var sqlCommand = new Npgsql.NpgsqlCommand(sSql);
            sqlCommand.Parameters.Add("@otp", NpgsqlTypes.NpgsqlDbType.Text).Value = otp;
            sqlCommand.Parameters.Add("@mobile", NpgsqlTypes.NpgsqlDbType.Text).Value = mobile;
            // The update count doubles as the registration check: zero rows means no active
            // student has this mobile. Where several active students share it, all get the same
            // code.
            if (await _helper.SqlExecuteNonQuery(sqlCommand) == 0)
            {
                output.Status = "fail";
                output.Message = "Mobile number is not registered";
                return output;
            }

            // The code is already stored when the gateway is called. A non-success reply makes
            // EnsureSuccessStatusCode throw, so the caller gets an exception instead of a
            // ResponseOutput.
            var client = _httpClientFactory.CreateClient();
            var json = JsonSerializer.Serialize(new { mobile, message = $"Your sign-in code is {otp}" });
            var response = await client.PostAsync(_configuration["SmsGatewayUrl"], new StringContent(json, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();

            output.Status = "success";
            output.Message = "Code sent to " + mobile;
            return output;
        }

        /// <summary>
        /// Where the code matches the one stored, returns one profile per active student on the
        /// mobile, with the token that the Student endpoints take.
        /// </summary>
        public async Task<object> VerifyOtp(string mobile, string otp)
        {
            var output = new ResponseOutput<List<UserProfileResonse>>();
            var profiles = new List<UserProfileResonse>();
            // The left joins keep students with no active course, whose learning_class is then
            // null. string_agg joins course display names with ", ", for example "Class 9, Class
            // 10", giving one row per student.
            string sSql = "select S.unique_key, S.first_name, S.last_name, string_agg(CM.display_name, ', ') as learning_class " +
                          "from student_master S " +
                            "  left join student_course_map SM " +
                                "      on S.student_id = SM.student_id and SM.is_active = true " +
                            "  left join course_master CM " +
                                "      on SM.course_id = CM.course_id " +
                          "where S.mobile = @mobile and S.otp = @otp and S.is_active = true " +
                          "group by S.student_id";
            Dictionary<string, string> strParams = new Dictionary<string, string>();
            // Null inputs are sent as empty strings, since every dictionary value goes out as a
            // text parameter.
            strParams.Add("@mobile", mobile ?? string.Empty);
            strParams.Add("@otp", otp ?? string.Empty);

            DataTable dt = await _helper.SqlExecuteReaderText(sSql, strParams);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToString turns DBNull into an empty string. A missing last name
                    // therefore gives "Asha ", which Trim turns into "Asha", and a student with no
                    // course gets an empty learningClass.
                    var profile = new UserProfileResonse
                    {
                        key = Convert.ToString(dr["unique_key"]),
                        name = (Convert.ToString(dr["first_name"]) + " " + Convert.ToString(dr["last_name"])).Trim(),
                        learningClass = Convert.ToString(dr["learning_class"])
                    };
                    profiles.Add(profile);
                }
            }

            // A wrong code, an unknown mobile and an inactive student all end here with the same
            // message.
            if (profiles.Count == 0)
            {
                output.Status = "fail";
                output.Message = "The code does not match";
                return output;
            }

            output.Status = "success";
            output.Data = profiles;
            return output;
        }
    }
}
