using Microsoft.AspNetCore.Mvc;
using Round.Lib.ComponentModel;
using Round.Lib.Http;
using Round.Lib.Web.Api;

namespace Round.Lib.Web.Example.Controllers;

public class ErrorsController : ApiControllerBase
{
    [HttpGet("{code}")]
    public ApiResponse GetError(int code) => (ApiResponse)new Error(code, $"Error {code}");
}
