/*
 * Provides read-only lookup endpoints under api/User for institutes, classes, subjects, videos and
 * accounts. Each action passes its filter from a header or the query string to IUserService and
 * returns the list as 200 OK. The filters form a chain: an institute selects classes, and a class
 * selects subjects.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SeltaVel.Models;
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class UserController : ControllerBase
    {
        private readonly IUserService _service;
        public UserController(IUserService service)
        {
            _service = service;
        }

        [HttpGet("Insitutes")]
        public async Task<IActionResult> GetInsituteList()
        {
            return Ok(await _service.GetInsituteList());
        }

        [HttpGet("Classes")]
        public async Task<IActionResult> GetClassList([FromHeader] string institute)
        {
            return Ok(await _service.GetClassList(institute));
        }

        [HttpGet("Subjects")]
        public async Task<IActionResult> GetSubjectList([FromHeader] string selClass)
        {
            return Ok(await _service.GetSubjectList(selClass));
        }
        [HttpGet("Videos")]
        public async Task<IActionResult> GetVideoList()
        {
            return Ok(await _service.GetVideoList());
        }

        [HttpGet("Account")]
        public async Task<IActionResult> GetAccount([FromHeader] string token, string mobile)
        {
            return Ok(await _service.GetAccount(token, mobile));
        }
    }
}
