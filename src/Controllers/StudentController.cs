/*
 * Serves student-facing endpoints under api/Student, taking the caller's token and filter values
 * from request headers. Most actions forward these unchanged to IStudentService and return the
 * service's result as 200 OK. The Search action calls an external HTTP endpoint instead of the
 * service. It reads that endpoint's URL from the AskUrl configuration key, forwards the caller's
 * token as a bearer credential, and relays the JSON answer.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SeltaVel.Models;
using SeltaVel.Models.RequestModel;
using SeltaVel.Models.ResponseModel;
using SeltaVel.Services.Interfaces;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace SeltaVel.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class StudentController : ControllerBase
    {

        private readonly IStudentService _service;
        /// <summary>
        /// Used only by Search to create a fresh HttpClient for each outbound call.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;

        public StudentController(IStudentService service, IHttpClientFactory httpClientFactory)
        {
            _service = service;
            _httpClientFactory = httpClientFactory;
        }

        [HttpGet("subjects")]
        public async Task<IActionResult> GetSubjects([FromHeader] string token)
        {
            return Ok(await _service.GetSubjects(token));
        }

        [HttpPost("addsubject")]
        public async Task<IActionResult> AddSubjectDetail([FromHeader] string token, [FromHeader] string subjects)
        {
            return Ok(await _service.AddSubjectDetail(token, subjects));
        }

        [HttpGet("Notes")]
        public async Task<IActionResult> GetNotes([FromHeader] string token)
        {
            return Ok(await _service.GetNotes(token));
        }

        [HttpPost("AddNote")]
        public async Task<IActionResult> AddNote([FromHeader] string token, StudentNote note)
        {
            return Ok(await _service.AddNote(token, note));
        }

        /// <summary>
        /// The route is UpdateNote, but the action deletes the note whose id arrives in the noteId
        /// header.
        /// </summary>
        [HttpPost("UpdateNote")]
        public async Task<IActionResult> DeleteNote([FromHeader] string token, [FromHeader] int noteId)
        {
            return Ok(await _service.DeleteNote(token, noteId));
        }

        [HttpGet("Chapters")]
        public async Task<IActionResult> GetChapters([FromHeader] string course, [FromHeader] string subject)
        {
            return Ok(await _service.GetChapters(course, subject));
        }

        [HttpGet("Keywords")]
        public async Task<IActionResult> GetKeywords([FromHeader] string token, [FromHeader] string entity, [FromHeader] string course, [FromHeader] string subject)
        {
            return Ok(await _service.GetKeywords(token, entity, course, subject));
        }

        [HttpPost("Search")]
        public async Task<IActionResult> GetSearchByKeyword([FromHeader] string token, [FromHeader] string key, [FromBody] OpenAiRequest searchRequest)
        {
            // Reused for both failure replies so callers always get the same OpenAiResponse shape.
            OpenAiResponse openAiResponse = new OpenAiResponse();

            // A missing question is answered with HTTP 200 and status "fail" rather than a 4xx
            // code, so clients must inspect the status field.
            if (string.IsNullOrEmpty(searchRequest.question))
            {
                openAiResponse.status = "fail";
                openAiResponse.comments = "Question must be provided";
                openAiResponse.answer= "Question must be provided";
                return Ok(openAiResponse);
            }
            try
            {
                var client = _httpClientFactory.CreateClient();

                // The URL is read from configuration on every request, so changing AskUrl needs no
                // change to this code.
                var apiUrl = HttpContext.RequestServices.GetRequiredService<IConfiguration>()["AskUrl"];

                var request = new HttpRequestMessage(HttpMethod.Post, apiUrl);
                request.Headers.Add("Authorization", $"Bearer {token}");
                request.Headers.Add("Accept", "application/json");

                // The whole OpenAiRequest is serialized with System.Text.Json defaults and sent as
                // the upstream body.
                var json = JsonSerializer.Serialize(searchRequest);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode) {
                    var result = await response.Content.ReadAsStringAsync();
                    // On success, the upstream JSON is deserialized into OpenAiResponse and
                    // returned as-is, with no change to its status or answer.
                    OpenAiResponse openAiResult = JsonSerializer.Deserialize<OpenAiResponse>(result);
                    return Ok(openAiResult);
                }
                // If upstream returns 404, for example, the comment reads "NotFound Api call
                // failed" and the client receives 502.
                openAiResponse.status = "fail";
                openAiResponse.comments = response.StatusCode.ToString() + " Api call failed";
                return StatusCode(StatusCodes.Status502BadGateway, openAiResponse);
            }
            catch (Exception ex)
            {
                // Network or deserialization exceptions become a 400 whose body is a plain string,
                // not an OpenAiResponse.
                return BadRequest($"Request failed: {ex.Message}");
            }
        }
    }
}
