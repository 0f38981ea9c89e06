/*
 * Replaces MVC's automatic invalid-model response. The factory resolves the localization manager
 * for each request and starts from its invalid-input error. It attaches each field's messages
 * under a camel-cased key and returns 400 Bad Request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Round.Lib.ComponentModel;
using Round.Lib.ComponentModel.Extensions;
using Round.Lib.Core.Extensions;
using Round.Lib.Http;
using Round.Lib.Localization;

namespace Round.Lib.Web.Extensions;

/// <summary>
/// Расширения конфигурации модели.
/// </summary>
public static class ApiBehaviorConfigure
{
    #region Methods

    /// <summary>
    /// Конфигурировать настройки.
    /// </summary>
    /// <param name="options">Настройки.</param>
    public static void Configure(ApiBehaviorOptions options)
    {
        options.InvalidModelStateResponseFactory = context =>
        {
            var localizer = context.HttpContext.RequestServices.GetRequiredService<ILocalizationManager>();
            var response = (ApiResponse)localizer.GetError(ComponentModel.Errors.SystemErrorCodes.InvalidInputData);
            foreach ((string? key, ModelStateEntry value) in context.ModelState)
            {
                // Blank keys, such as object-level errors, are skipped and get no entry.
                var id = key.NullIfEmptyOrWhiteSpace();
                if (id is null) continue;

                // Only the first character is lowercased: "UserName" becomes "userName" and "X"
                // becomes "x". Keys that differ only in that letter share an entry, and the later
                // one wins.
                var camelCaseId = id.Length > 1
                    ? id[..1].ToLowerInvariant() + id[1..]
                    : id.ToLowerInvariant();

                // The dictionary is created lazily, so it stays null when no model-state entry has
                // a key.
                response.ValidationErrors ??= new Dictionary<string, string[]>();
                response.ValidationErrors[camelCaseId] = value.Errors
                    .Select(x => x.ErrorMessage)
                    .ToArray();
            }

            return new BadRequestObjectResult(response);
        };
    }

    #endregion // Methods
}
