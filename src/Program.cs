/*
 * Builds the web host: registers controllers, an HTTP client factory, one shared DBHelper and
 * per-request services, then maps the controller routes and runs.
 */
using SeltaVel;
using SeltaVel.Services;
using SeltaVel.Services.Interfaces;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers();
builder.Services.AddHttpClient();
builder.Services.AddSingleton<DBHelper>();
builder.Services.AddScoped<ICommonService, CommonService>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<IStudentService, StudentService>();
builder.Services.AddScoped<IAuthService, AuthService>();

var app = builder.Build();

app.MapControllers();

app.Run();
