using System.ComponentModel.DataAnnotations;
using System.Globalization;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Round.Lib.ComponentModel.Errors;
using Round.Lib.Http;
using Round.Lib.Web.Api;
using Round.Lib.Web.Caching;
using Round.Lib.Web.Extensions;
using Round.Lib.Web.Filters;
using Round.Lib.Web.OpenApi;

namespace Round.Lib.Web.Example.Controllers;

public class ItemModel
{
    /// <summary>The item's name, shown to buyers.</summary>
    [Required]
    public string? Name { get; set; }
}

public class ItemRequestExample : RequestExample<ItemModel>
{
    protected override ItemModel Request => new() { Name = "Notebook" };
}

public class ItemResponseExample : DataApiResponseExample<ItemModel>
{
    protected override DataApiResponse<ItemModel> Response => new() { Data = new() { Name = "Notebook" } };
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

    [ProducesRequest(typeof(ItemRequestExample))]
    [ProducesResponse(typeof(ItemResponseExample))]
    [ProducesErrorResponse(SystemErrorCodes.InvalidInputData)]
    [HttpPost("items")]
    public DataApiResponse<ItemModel> CreateItem(ItemModel item) => new() { Data = item };

    [ApiKey]
    [HttpGet("secret")]
    public object GetSecret() => new { Secret = "only with an API key" };

    /// <summary>A value kept for a minute per id.</summary>
    /// <param name="id">Which cached value to read.</param>
    /// <returns>The id and its value.</returns>
    /// <response code="200">The id and the value cached for it.</response>
    [RequestCaching(60)]
    [HttpGet("cached/{id}")]
    public object GetCached(int id) => new { Id = id, Value = Guid.NewGuid() };

    [ClientVersionFilter]
    [ProducesErrorResponse(ExampleErrorCodes.ClientVersionOutdated)]
    [HttpGet("version")]
    public object GetVersion() => new { OperationContext.ClientVersion };
}
