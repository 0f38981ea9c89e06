using Microsoft.AspNetCore.OpenApi;
using Microsoft.AspNetCore.OpenApi.Generated;
using Round.Lib.Web.OpenApi;

namespace Round.Lib.Web.Extensions;

/// <summary>
///     Расширения для настроек Open API документации.<br />
///     <see cref="OpenApiOptions" />.
/// </summary>
public static class OpenApiOptionsExtensions
{
    #region Functions

    /// <summary>
    ///     Добавить трансформеры библиотеки: описания из XML комментариев (операции и схемы), примеры
    ///     запросов и примеры ответов и ошибок.
    /// </summary>
    /// <param name="options">Настройки Open API.</param>
    /// <returns>Настройки.</returns>
    public static OpenApiOptions AddDocumentationAndExampleTransformers(this OpenApiOptions options)
    {
        options.AddOperationTransformer<DocumentationOperationTransformer>();
        options.AddSchemaTransformer<DocumentationSchemaTransformer>();
        options.AddOperationTransformer<RequestExampleTransformer>();
        options.AddOperationTransformer<ResponseExampleTransformer>();
        return options;
    }

    #endregion // Functions
}
