/*
 * Exposes the two-step sign-in as HTTP POST endpoints under api/Auth. The auth action starts the
 * process with a mobile number, and the verify action completes it with the same number and an
 * OTP. Both hand the work to IAuthService and wrap its result in 200 OK.
 */
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using SeltaVel.Models;
using SeltaVel.Models.RequestModel;
using SeltaVel.Models.ResponseModel;
using SeltaVel.Services.Interfaces;

namespace SeltaVel.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class AuthController : ControllerBase
    {
        private readonly IAuthService _auth;
        public AuthController(IAuthService auth) {
            _auth = auth;
        }

        [HttpPost("auth")]
        public async Task<IActionResult> Authenticate([FromBody] AuthRequest req)
        {
            // A null request body passes a null mobile to the service instead of failing here.
            return Ok(await _auth.Authenticate(req?.mobile));
        }

        [HttpPost("verify")]
        public async Task<IActionResult> VerifyOtp([FromBody] AuthRequest req)
        {
            return Ok(await _auth.VerifyOtp(req.mobile, req.otp));
        }
    }
}
