/*
 * Before each action, reads the client version from the request headers and asks the registered
 * IClientVersionService to verify it. A failed check short-circuits the action with 422. Any
 * exception is logged, and the action runs anyway.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Round.Lib.Core.Services;
using Round.Lib.Http.Extensions;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Filters;

/// <summary>
/// Вспомогательный фильтр для проверки версии клиента.
/// </summary>
public class ClientVersionFilter : ActionFilterAttribute
{
    #region Methods

    /// <inheritdoc/>
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // The service is resolved outside the try, so a missing registration throws instead of
        // being logged.
        var service = context.HttpContext
            .RequestServices
            .GetRequiredService<IClientVersionService>();

        try
        {
            var clientVersion = context.HttpContext.Request.Headers.GetClientVersion();
            var result = await service.VerifyVersionAsync(clientVersion);
            if (result.HasError)
            {
                // Setting Result and returning without calling next skips the action; the
                // verification error goes to the client as an ApiResponse.
                context.Result = new ObjectResult(result.ToApiResponse())
                {
                    StatusCode = StatusCodes.Status422UnprocessableEntity,
                };
                return;
            }
        }
        catch (Exception e)
        {
            var logger = context.HttpContext
                .RequestServices
                .GetRequiredService<ILogger<ClientVersionFilter>>();
            logger.LogError(e, $"An client version filter execution error accorded");
        }
        await next();
    }

    #endregion // Methods
}
