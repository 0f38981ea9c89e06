/*
 * After an action runs, copies the status code carried by an erroneous ApiResponse result onto the
 * HTTP response; every other result passes through unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Round.Lib.Http;
using Round.Lib.Http.Extensions;

namespace Round.Lib.Web.Filters;

/// <summary>
/// Вспомогательный фильтр для обновления кода статуса объекта <see cref="ApiResponse"/>.
/// </summary>
public class ApiResponseFilter : ActionFilterAttribute
{
    #region Methods

    /// <inheritdoc/>
    public override void OnActionExecuted(ActionExecutedContext context)
    {
        var httpContext = context.HttpContext;
        if (httpContext.Response is null)
        {
            base.OnActionExecuted(context);
            return;
        }

        // Only object results whose value is an ApiResponse are handled; views, files and plain
        // objects keep their status.
        if (context.Result is not ObjectResult { Value: ApiResponse data })
        {
            base.OnActionExecuted(context);
            return;
        }

        // Successful responses keep whatever status the action set.
        if (data.HasError)
        {
            httpContext.Response.StatusCode = data.GetStatusCode().AsInt();
        }

        base.OnActionExecuted(context);
    }

    #endregion // Methods
}
