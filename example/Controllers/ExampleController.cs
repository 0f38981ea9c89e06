using System.ComponentModel.DataAnnotations;
using System.Globalization;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Round.Lib.Http;
using Round.Lib.Web.Api;
using Round.Lib.Web.Caching;
using Round.Lib.Web.Extensions;
using Round.Lib.Web.Filters;

namespace Round.Lib.Web.Example.Controllers;

public class ItemModel
{
    [Required]
    public string? Name { get; set; }
}

public class ExampleController : ApiController
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(ExampleController));

    [HttpGet("context")]
    public object GetContext()
    {
        Log.Info("Operation context requested");
        return new { OperationContext, WebHost = HttpContext.GetWebHost(), Culture = CultureInfo.CurrentCulture.Name };
    }

    [HttpPost("items")]
    public DataApiResponse<ItemModel> CreateItem(ItemModel item) => new() { Data = item };

    [ApiKey]
    [HttpGet("secret")]
    public object GetSecret() => new { Secret = "only with an API key" };

    [RequestCaching(60)]
    [HttpGet("cached/{id}")]
    public object GetCached(int id) => new { Id = id, Value = Guid.NewGuid() };

    [ClientVersionFilter]
    [HttpGet("version")]
    public object GetVersion() => new { OperationContext.ClientVersion };
}
