/*
 * Runs end-to-end tests through an in-memory host of the app, sharing its DBHelper to seed rows
 * and to check tables directly. Every test builds its data with a random suffix of its own, so its
 * rows are told apart from other tests' rows and from earlier runs without any cleanup. Seed
 * builds the common institute, course, subjects and student. Get, Post and Read wrap the HTTP
 * client, passing most parameters as request headers. Assertions filter on the suffix because the
 * shared tables may hold other rows.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using SeltaVel.Models;
using SeltaVel.Models.ResponseModel;
using SeltaVel.Services.Interfaces;
using Xunit;

namespace SeltaVel.Tests
{
    /// <summary>
    /// Calls the API as the program joins it, on the database that run.sh starts; each test inserts
    /// its own rows, named with a suffix of its own.
    /// </summary>
    public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly HttpClient _client;
        private readonly DBHelper _helper;
        private readonly IServiceProvider _services;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets eight hex characters from a
        /// fresh GUID; the seeded mobile, for example, becomes "9" followed by them.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Through IClassFixture all tests in the class share one factory, so they run against one
        /// host and one DBHelper singleton.
        /// </summary>
        public ApiTests(WebApplicationFactory<Program> factory)
        {
            _client = factory.CreateClient();
            _helper = factory.Services.GetRequiredService<DBHelper>();
            _services = factory.Services;
        }

        /// <summary>
        /// The parameters get no names, so Npgsql binds them by position to $1, $2 and so on in
        /// array order. The call returns the first column of the first row, such as a returned id
        /// or a count.
        /// </summary>
        private Task<object> Sql(string sSql, params object[] values)
        {
            var sqlCommand = new NpgsqlCommand(sSql);
            foreach (var value in values)
            {
                sqlCommand.Parameters.Add(new NpgsqlParameter { Value = value });
            }
            return _helper.SqlExecuteScaler(sqlCommand);
        }

        /// <summary>
        /// The result is cast straight to int, so this suits only statements whose first column is
        /// an int, like the ids returned here. A count(*) comes back as a long and must go through
        /// Sql.
        /// </summary>
        private async Task<int> Insert(string sSql, params object[] values)
        {
            return (int)await Sql(sSql, values);
        }

        /// <summary>
        /// An institute with one course, the subjects Maths and Physics and an inactive Chemistry,
        /// and an active student in that course.
        /// </summary>
        private async Task<(int maths, int physics, string token, string mobile)> Seed()
        {
            int entity = await Insert("insert into entity_master(entity_name, entity_desc) values($1, $2) returning entity_id", "Inst" + _id, "Institute " + _id);
            int course = await Insert("insert into course_master(entity_id, course_name, display_name) values($1, $2, $3) returning course_id", entity, "class" + _id, "Class " + _id);
            string subjectSql = "insert into subject_master(course_id, subject_name, display_name, is_active) values($1, $2, $3, $4) returning subject_id";
            int maths = await Insert(subjectSql, course, "maths" + _id, "Maths " + _id, true);
            int physics = await Insert(subjectSql, course, "physics" + _id, "Physics " + _id, true);
            // Chemistry is inserted inactive so that subject lists can be checked to leave it out;
            // its id is not kept.
            await Insert(subjectSql, course, "chemistry" + _id, "Chemistry " + _id, false);
            string token = "token" + _id, mobile = "9" + _id;
            int student = await Insert("insert into student_master(unique_key, mobile, first_name, last_name) values($1, $2, 'Asha', 'Rao') returning student_id", token, mobile);
            // This map row is what VerifyOtp aggregates into the learning class.
            await Sql("insert into student_course_map(student_id, course_id) values($1, $2)", student, course);
            return (maths, physics, token, mobile);
        }

        /// <summary>
        /// Each tuple becomes one request header, which is how these endpoints take token and their
        /// other parameters.
        /// </summary>
        private HttpRequestMessage Request(HttpMethod method, string url, params (string name, string value)[] headers)
        {
            var request = new HttpRequestMessage(method, url);
            foreach (var header in headers)
            {
                request.Headers.Add(header.name, header.value);
            }
            return request;
        }

        /// <summary>
        /// Throws on any non-success status before reading the body.
        /// </summary>
        private async Task<T> Get<T>(string url, params (string name, string value)[] headers)
        {
            var response = await _client.SendAsync(Request(HttpMethod.Get, url, headers));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>();
        }

        /// <summary>
        /// A null body sends no content, as the header-only endpoints take. The response is
        /// returned unchecked so that tests can assert on failure statuses.
        /// </summary>
        private async Task<HttpResponseMessage> Post(string url, object body, params (string name, string value)[] headers)
        {
            var request = Request(HttpMethod.Post, url, headers);
            request.Content = body == null ? null : JsonContent.Create(body);
            return await _client.SendAsync(request);
        }

        /// <summary>
        /// Awaits the pending request and reads its JSON body without checking the status code.
        /// </summary>
        private async Task<T> Read<T>(Task<HttpResponseMessage> response)
        {
            return await (await response).Content.ReadFromJsonAsync<T>();
        }

        [Fact]
        public async Task Insitutes_ListsTheActiveInstitutesWithTheirDescription()
        {
            // One active and one inactive institute; the inactive row uses $3 for both name and
            // description.
            await Sql("insert into entity_master(entity_name, entity_desc, is_active) values($1, $2, true), ($3, $3, false)", "on" + _id, "Open " + _id, "off" + _id);

            var institutes = await Get<List<EntityMaster>>("api/User/Insitutes");

            Assert.Contains(institutes, i => i.Name == "on" + _id && i.DisplayName == "Open " + _id);
            Assert.DoesNotContain(institutes, i => i.Name == "off" + _id);
        }

        [Fact]
        public async Task Classes_ListsTheActiveCoursesOfTheInstituteInAnyCase()
        {
            await Seed();
            // Adds a second, inactive course to the same institute, found by name, which the list
            // must leave out.
            await Sql("insert into course_master(entity_id, course_name, is_active) select entity_id, 'closed', false from entity_master where entity_name = $1", "Inst" + _id);

            // The institute header is upper-cased, so the lookup must match names regardless of
            // case.
            var classes = await Get<List<CourseMaster>>("api/User/Classes", ("institute", ("Inst" + _id).ToUpper()));

            Assert.Equal(new[] { "class" + _id }, classes.Select(c => c.Name));
        }

        [Fact]
        public async Task Subjects_ListsTheActiveSubjectsOfTheCourse()
        {
            await Seed();

            var subjects = await Get<List<SubjectMaster>>("api/User/Subjects", ("selClass", "CLASS" + _id));

            // The header sent "CLASS" while the stored name is "class", checking case-insensitive
            // matching. Results are sorted first because their order is not part of the check.
            Assert.Equal(new[] { "Maths " + _id, "Physics " + _id }, subjects.Select(s => s.DisplayName).OrderBy(s => s));
        }

        [Fact]
        public async Task Videos_ListsTheActiveVideos()
        {
            // Both rows share the video path $2, so only the header tells the active row from the
            // inactive one.
            await Sql("insert into product_videos(header_content, video_path, is_active) values($1, $2, true), ($3, $2, false)", "on" + _id, "/v/" + _id, "off" + _id);

            var videos = await Get<List<ProductVideo>>("api/User/Videos");

            Assert.Contains(videos, v => v.HeaderContent == "on" + _id && v.VideoUrl == "/v/" + _id);
            Assert.DoesNotContain(videos, v => v.HeaderContent == "off" + _id);
        }

        [Fact]
        public async Task Account_ListsTheActiveAccountsOnTheMobileWithTheirPickedSubjects()
        {
            var world = await Seed();
            // Picks Maths through the API. The subjects header is a comma-separated id list with a
            // trailing comma, as in the other tests.
            await Post("api/Student/addsubject", null, ("token", world.token), ("subjects", world.maths + ","));
            // An inactive account on the same mobile must not appear in the list.
            await Sql("insert into student_master(unique_key, mobile, first_name, is_active) values($1, $2, 'Gone', false)", "old" + _id, world.mobile);

            var accounts = await Get<List<Account>>("api/User/Account?mobile=" + world.mobile, ("token", world.token));

            var account = Assert.Single(accounts);
            Assert.Equal(("Asha", "Rao", "Maths " + _id), (account.first_name, account.last_name, account.subjects));
            // A mobile with no accounts and a request without a token header must both give an
            // empty list.
            Assert.Empty(await Get<List<Account>>("api/User/Account?mobile=0" + _id, ("token", world.token)));
            Assert.Empty(await Get<List<Account>>("api/User/Account?mobile=" + world.mobile));
        }

        [Fact]
        public async Task StudentSubjects_MarksThePickedSubjects()
        {
            var world = await Seed();
            // Picks Maths straight in the map table, so this check does not depend on addsubject.
            await Sql("insert into student_subject_map(student_id, subject_id) select student_id, $1 from student_master where unique_key = $2", world.maths, world.token);

            var subjects = await Get<List<SubjectResponse>>("api/Student/subjects", ("token", world.token));

            // Chemistry is inactive and must be absent; Maths is picked and Physics is not.
            // Sorting by id gives Maths first because it was inserted first.
            Assert.Equal(new[] { (world.maths, true), (world.physics, false) }, subjects.OrderBy(s => s.Id).Select(s => (s.Id, s.Status)));
            Assert.All(subjects, s => Assert.Equal("Class " + _id, s.Course));
            Assert.Empty(await Get<List<SubjectResponse>>("api/Student/subjects", ("token", "none" + _id)));
        }

        [Fact]
        public async Task AddSubject_PicksEachSubjectOnce()
        {
            var world = await Seed();

            // Posting the same pair twice must answer true both times and still leave only one map
            // row per subject.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(await Read<bool>(Post("api/Student/addsubject", null, ("token", world.token), ("subjects", $"{world.maths},{world.physics},"))));
            }

            var subjects = await Get<List<SubjectResponse>>("api/Student/subjects", ("token", world.token));
            Assert.All(subjects, s => Assert.True(s.Status));
            // count(*) comes back as a PostgreSQL bigint, read as a long, hence 2L.
            Assert.Equal(2L, await Sql("select count(*) from student_subject_map map join student_master s using (student_id) where s.unique_key = $1", world.token));
        }

        [Fact]
        public async Task AddSubject_RefusesEmptySubjects()
        {
            var world = await Seed();

            // An empty subjects header must be refused with a non-success status and leave nothing
            // picked.
            var response = await Post("api/Student/addsubject", null, ("token", world.token), ("subjects", ""));

            Assert.False(response.IsSuccessStatusCode);
            var subjects = await Get<List<SubjectResponse>>("api/Student/subjects", ("token", world.token));
            Assert.All(subjects, s => Assert.False(s.Status));
        }

        [Fact]
        public async Task AddNote_StoresTheNoteThatNotesThenLists()
        {
            var world = await Seed();

            // The body sends contentHeader and content; the stored text lands in content_text, the
            // column the UpdateNote test fills directly.
            Assert.True(await Read<bool>(Post("api/Student/AddNote", new { contentHeader = "Head " + _id, content = "Body " + _id }, ("token", world.token))));

            var note = Assert.Single(await Get<List<StudentNote>>("api/Student/Notes", ("token", world.token)));
            Assert.Equal(("Head " + _id, "Body " + _id), (note.ContentHeader, note.Content));
            // An unknown token lists no notes, and adding a note with it must answer false and
            // store no row.
            Assert.Empty(await Get<List<StudentNote>>("api/Student/Notes", ("token", "none" + _id)));
            Assert.False(await Read<bool>(Post("api/Student/AddNote", new { contentHeader = "Lost " + _id, content = "c" }, ("token", "none" + _id))));
            Assert.Equal(0L, await Sql("select count(*) from student_notes where content_header = $1", "Lost " + _id));
        }

        [Fact]
        public async Task UpdateNote_RemovesTheNoteOnlyForItsOwner()
        {
            var world = await Seed();
            int noteId = await Insert("insert into student_notes(student_id, content_header, content_text) select student_id, 'h', 'c' from student_master where unique_key = $1 returning note_id", world.token);
            // A second student on the same mobile, whose token must not be able to remove the
            // first student's note.
            await Sql("insert into student_master(unique_key, mobile) values($1, $2)", "other" + _id, world.mobile);

            // The reply is ignored; what matters is that the note survives.
            await Post("api/Student/UpdateNote", null, ("token", "other" + _id), ("noteId", noteId.ToString()));
            Assert.Single(await Get<List<StudentNote>>("api/Student/Notes", ("token", world.token)));

            Assert.True(await Read<bool>(Post("api/Student/UpdateNote", null, ("token", world.token), ("noteId", noteId.ToString()))));
            Assert.Empty(await Get<List<StudentNote>>("api/Student/Notes", ("token", world.token)));
        }

        [Fact]
        public async Task Chapters_ListsTheActiveChaptersInSortOrder()
        {
            // The hidden row has the lowest sort_order, so it would come first if inactive rows
            // were not filtered. The stored course and subject names differ in case from the
            // headers sent below.
            await Sql("insert into subject_chapters(course_name, subject_name, chapter_name, sort_order, is_active) values ($1, $2, 'second', 2, true), ($1, $2, 'first', 1, true), ($1, $2, 'hidden', 0, false)", "Class" + _id, "Maths");

            var chapters = await Get<List<SubjectChapter>>("api/Student/Chapters", ("course", "class" + _id), ("subject", "MATHS"));

            Assert.Equal(new[] { "first", "second" }, chapters.Select(c => c.ChapterName));
        }

        [Fact]
        public async Task Keywords_ListsTheActiveKeywordsInSortOrder()
        {
            await Sql("insert into keyword_context_map(entity_name, course_name, subject_name, keyword_text, sort_order, is_active) values ($1, $2, 'Maths', 'second', 2, true), ($1, $2, 'Maths', 'first', 1, true), ($1, $2, 'Maths', 'hidden', 0, false)", "Inst" + _id, "Class" + _id);

            // The token header is an arbitrary value here. Entity, course and subject are sent in
            // cases that differ from the stored ones.
            var keywords = await Get<List<Params>>("api/Student/Keywords", ("token", "t"), ("entity", "inst" + _id), ("course", "CLASS" + _id), ("subject", "maths"));

            Assert.Equal(new[] { "first", "second" }, keywords.Select(k => k.Value));
            var world = await Seed();
            // IStudentService is registered scoped, so it is resolved from a new scope rather than
            // from the root provider. It is then called with the seeded token and the Name of the
            // first keyword.
            var service = _services.CreateScope().ServiceProvider.GetRequiredService<IStudentService>();
            Assert.True(await service.GetSearchByKeyword(world.token, keywords[0].Name, "IRS"));
        }

        [Fact]
        public async Task Search_ReturnsTheAnswerServiceAnswerToTheQuestion()
        {
            // Token and key headers are arbitrary values. The question carries the suffix, and the
            // answer must echo it and contain its text.
            var answer = await Read<OpenAiResponse>(Post("api/Student/Search", new { subject = "Maths", question = "What is a prime " + _id + "?" }, ("token", "t"), ("key", "k")));

            Assert.Equal(("success", "What is a prime " + _id + "?"), (answer.status, answer.question));
            Assert.Contains("What is a prime " + _id + "?", answer.answer);
        }

        [Fact]
        public async Task Search_RefusesAnEmptyQuestion()
        {
            var answer = await Read<OpenAiResponse>(Post("api/Student/Search", new { subject = "Maths", question = "" }, ("token", "t"), ("key", "k")));

            // An empty question must yield a fail status with the message in comments, not an
            // error status.
            Assert.Equal(("fail", "Question must be provided"), (answer.status, answer.comments));
        }

        [Fact]
        public async Task SignIn_TheVerifiedCodeGivesTheTokenThatListsTheNotes()
        {
            var world = await Seed();
            await Sql("insert into student_notes(student_id, content_header, content_text) select student_id, $2, 'c' from student_master where unique_key = $1", world.token, "Head " + _id);

            // Authenticate posts to the SMS gateway and throws when that post fails, so success
            // here also needs the gateway to accept the message.
            var sent = await Read<ResponseOutput<string>>(Post("api/Auth/auth", new { mobile = world.mobile }));
            Assert.Equal("success", sent.Status);
            // The code only leaves the server by SMS, so the test reads it back from
            // student_master.
            var otp = (string)await Sql("select otp from student_master where unique_key = $1", world.token);
            var verified = await Read<ResponseOutput<List<UserProfileResonse>>>(Post("api/Auth/verify", new { mobile = world.mobile, otp }));

            var profile = Assert.Single(verified.Data);
            // The profile key is the seeded token, and learningClass is the course display name
            // that VerifyOtp aggregates.
            Assert.Equal(("success", world.token, "Asha Rao", "Class " + _id), (verified.Status, profile.key, profile.name, profile.learningClass));
            // The key from sign-in is used as the token, proving it reaches the seeded student's
            // notes.
            var note = Assert.Single(await Get<List<StudentNote>>("api/Student/Notes", ("token", profile.key)));
            Assert.Equal("Head " + _id, note.ContentHeader);
        }

        [Fact]
        public async Task SignIn_FailsForAWrongCodeAnUnknownMobileAndAnEmptyMobile()
        {
            var world = await Seed();
            await Post("api/Auth/auth", new { mobile = world.mobile });
            var otp = (string)await Sql("select otp from student_master where unique_key = $1", world.token);

            // Prefixing "x" makes a seven-character string, which can never equal a stored
            // six-digit code.
            var wrong = await Read<ResponseOutput<List<UserProfileResonse>>>(Post("api/Auth/verify", new { mobile = world.mobile, otp = "x" + otp }));
            // A mobile starting with "0" differs from the seeded one, so the update touches no
            // rows.
            var unknown = await Read<ResponseOutput<string>>(Post("api/Auth/auth", new { mobile = "0" + _id }));
            var empty = await Read<ResponseOutput<string>>(Post("api/Auth/auth", new { mobile = "" }));

            // The fail path never sets Data, so it stays null.
            Assert.Equal(("fail", null), (wrong.Status, wrong.Data));
            Assert.Equal("fail", unknown.Status);
            Assert.Equal("fail", empty.Status);
        }
    }
}
