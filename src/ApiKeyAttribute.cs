/*
 * Action filter that lets a request through only when its API key header matches the configured
 * "ApiKey" value, or when a registered IApiKeyValidator accepts the key together with the client
 * id. Any other request gets a localized Unauthorized error as its JSON result.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Round.Lib.ComponentModel.Errors;
using Round.Lib.ComponentModel.Extensions;
using Round.Lib.Localization;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web;

public class ApiKeyAttribute : ActionFilterAttribute
{
    #region 方法
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var apiKey = context.HttpContext.Request.Headers.GetApiKey();
        var client = context.HttpContext.Request.Headers.GetClientId();
        if (await IsValidApiKey(apiKey, client, context.HttpContext.RequestServices))
        {
            await base.OnActionExecutionAsync(context, next);
        }
        else
        {
            var error = context.HttpContext.RequestServices.GetRequiredService<ILocalizationManager>()
                .GetError(SystemErrorCodes.Unauthorized);
            // The HTTP status is the error's own code. Because context.Result is set before the
            // base call, the base filter short-circuits and the action is not run.
            context.Result = new JsonResult(error) { StatusCode = error.ErrorCode };
            await base.OnActionExecutionAsync(context, next);
        }
    }
    #endregion

    #region 私有方法
    private static async Task<bool> IsValidApiKey(string apiKey, string? client, IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(apiKey)) return false;

        // A key equal to the configured value is accepted without asking the validator. When there
        // is no configuration, the comparison is with null, which a non-empty key never matches.
        if (apiKey == serviceProvider.GetService<IConfiguration>()?.GetSection("ApiKey")
                .Value) { return true; }
        var validator = serviceProvider.GetService<IApiKeyValidator>();
        // With no validator registered, only the configured key is accepted.
        if (validator == default) { return false; }
        return await validator.IsValidAsync(apiKey, client);
    }
    #endregion
}
