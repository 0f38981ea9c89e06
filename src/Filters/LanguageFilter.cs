using System.Globalization;
using Microsoft.AspNetCore.Mvc.Filters;
using Round.Lib.Localization;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Filters;

/// <summary>
/// Вспомогательный фильтр для проверки языка клиента.
/// </summary>
public class LanguageFilter : ActionFilterAttribute
{
    #region Methods

    /// <inheritdoc/>
    public override Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        // Получаем язык из заголовков
        CultureInfo culture = context.HttpContext?.Request.Headers.GetLanguage() ?? CultureUtils.DefaultCulture;

        // Устанавливаем культуру для текущего потока
        CultureInfo.CurrentUICulture = culture;
        // Both cultures are set so that number and date formatting as well as resource lookup
        // follow the caller's language.
        CultureInfo.CurrentCulture = culture;
        // The culture is set before the action runs and flows with the async context into it.
        return base.OnActionExecutionAsync(context, next);
    }

    #endregion // Methods
}
