/*
 * Fills the OpenAPI responses of a controller action with examples. Provider types from
 * ProducesResponseAttribute yield success examples, grouped by status code. Error codes from
 * ProducesErrorResponseAttribute yield ApiResponse error bodies whose message is built from the
 * enum name. Only responses already documented with content are changed, and only their
 * text/plain, text/json and application/json media types. Generated errors are cached in a shared
 * concurrent dictionary keyed by enum value.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.OpenApi;
using Round.Lib.ComponentModel;
using Round.Lib.Core;
using Round.Lib.Http;
using IOpenApiExample = Microsoft.OpenApi.IOpenApiExample;

namespace Round.Lib.Web.OpenApi;

/// <summary>
/// Трансформер Open API документации, для встраивания примеров запросов/ответов к примеру.
/// </summary>
public partial class ResponseExampleTransformer : IOpenApiOperationTransformer
{
    #region Fields

    /// <summary>
    /// Indented output, built once and shared by every operation and by both kinds of example.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSerializerOptions =
        JsonSerializerConfigure.CreateOptions(x => x.WriteIndented = true);

    /// <summary>
    /// Keyed by the boxed enum value, so equal numbers from different enum types stay separate
    /// entries.
    /// </summary>
    private static readonly ConcurrentDictionary<Enum, Error> Errors = new();

    #endregion // Fields

    #region Methods

    /// <inheritdoc />
    public async Task TransformAsync(
        OpenApiOperation operation,
        OpenApiOperationTransformerContext context,
        CancellationToken ct = default)
    {
        if (context.Description.ActionDescriptor is not ControllerActionDescriptor actionDescriptor)
            return;

        // Order matters: ApplyResponses replaces a media type's Examples wholesale, while
        // ApplyErrors only adds keys. Error examples therefore survive for status codes that have
        // both.
        ApplyResponses(operation, actionDescriptor);
        ApplyErrors(operation, actionDescriptor);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Добавляет примеры для возвращаемых объектов.
    /// </summary>
    /// <param name="operation">Открытая операция.</param>
    /// <param name="actionDescriptor">Дискриптор операции.</param>
    private static void ApplyResponses(
        OpenApiOperation operation,
        ControllerActionDescriptor actionDescriptor)
    {
        // Status codes become strings such as "200" to match the keys of operation.Responses.
        var responses = Attribute
                .GetCustomAttributes(actionDescriptor.MethodInfo)
                .OfType<ProducesResponseAttribute>()
            .GroupBy(x => x.StatusCode)
            .ToDictionary(x => $"{x.Key}", x => x.ToArray());

        foreach ((string statusCode, ProducesResponseAttribute[] attributes) in responses)
        {
            var response = operation.Responses
                ?.Where(x => x.Key == statusCode)
                .Select(x => x.Value)
                .FirstOrDefault();

            // Codes without a documented response or content have nowhere to put examples and are
            // skipped.
            if (response?.Content == null || response.Content.Keys.Count == 0) continue;

            var examples = GetExamples(attributes);
            var content =
                response.Content.Where(x =>
                    x.Key is "text/plain" or "text/json" or "application/json");
            foreach ((string key, OpenApiMediaType value) in content.ToArray())
            {
                // Clearing the single Example leaves Examples as the only sample shown.
                value.Example = null;
                value.Examples = examples;
            }
        }
    }

    /// <summary>
    /// Добавляет примеры для возвращаемых ошибок.
    /// </summary>
    /// <param name="operation">Открытая операция.</param>
    /// <param name="actionDescriptor">Дискриптор операции.</param>
    private static void ApplyErrors(
        OpenApiOperation operation,
        ControllerActionDescriptor actionDescriptor)
    {
        var attributes =
            Attribute
                .GetCustomAttributes(actionDescriptor.MethodInfo)
                .OfType<ProducesErrorResponseAttribute>()
                .ToArray();

        foreach (var attribute in attributes)
        {
            // The numeric status code as text; for example, 404 becomes "404", matching the
            // response keys.
            var statusCode = attribute.StatusCode.ToString();
            var response = operation.Responses
                ?.Where(x => x.Key == statusCode)
                .Select(x => x.Value)
                .FirstOrDefault();

            if (response?.Content == null || response.Content.Keys.Count == 0) continue;

            // Each error code becomes an ApiResponse built from GetError, serialized once per
            // attribute.
            var json = JsonSerializer.SerializeToNode((ApiResponse) GetError(attribute.ErrorCode), JsonSerializerOptions);
            var content =
                response.Content.Where(x =>
                    x.Key is "text/plain" or "text/json" or "application/json");
            foreach ((string key, OpenApiMediaType value) in content.ToArray())
            {
                value.Example = null;
                value.Examples ??= new Dictionary<string, IOpenApiExample>();

                // Keyed by the enum member name. The node is deep-cloned for each media type
                // because a JsonNode can belong to only one parent.
                value.Examples[$"{attribute.ErrorCode}"] = new OpenApiExample(){ Value = json?.DeepClone()};
            }
        }
    }

    /// <summary>
    /// Генерирует примет объекта ответа.
    /// </summary>
    /// <param name="attributes">Перечень типов объектов ответа.</param>
    /// <returns>Словарь примеров по именам.</returns>
    private static Dictionary<string, IOpenApiExample> GetExamples(ProducesResponseAttribute[] attributes)
        => attributes
            .Select(attr =>
            {
                // Unlike the request transformer, duplicate names keep the first example, and
                // empty names are dropped instead of throwing.
                var deprecated = attr.ExampleProviderType.GetCustomAttribute<ObsoleteAttribute>() != null;
                var provider = (IExampleProvider) Activator.CreateInstance(attr.ExampleProviderType)!;
                var name = (deprecated
                        ? "[Deprecated] "
                        : "") +
                    provider.Name.Trim();

                var jsonNode = JsonSerializer.SerializeToNode(provider.GetExample(), JsonSerializerOptions);
                return new KeyValuePair<string, IOpenApiExample>(
                    name,
                    new OpenApiExample
                    {
                        Value = jsonNode,
                    }
                );
            })
            .Where(x => x.Key != string.Empty)
            .GroupBy(x => x.Key)
            .ToDictionary(k => k.Key, v => v.First().Value);

    /// <summary>
    /// Получить ошибку по коду.
    /// </summary>
    /// <param name="errorCode">Код ошибки.</param>
    /// <returns>Ошибка.</returns>
    private static Error GetError(Enum errorCode)
    {
        if (Errors.TryGetValue(errorCode, out var result))
            return result;

        // Inserts a space before every uppercase ASCII letter and trims: "InvalidInputData"
        // becomes "Invalid Input Data".
        var spacedName = SplitCamelCaseRegex()
            .Replace(errorCode.ToString(), " $1")
            .Trim();

        // Keeps the first character and lowercases the rest, giving "Invalid input data"; the
        // error code is the enum's underlying integer.
        var first = spacedName[..1];
        var other = spacedName[1..].ToLower();
        var message = first + other;
        result = new Error(Convert.ToInt32(errorCode), message);

        // If another caller cached the same code first, TryAdd keeps that entry, and this result,
        // built from the same inputs, is still returned.
        Errors.TryAdd(errorCode, result);
        return result;
    }

    /// <summary>
    /// Source-generated regex that captures each A–Z letter as group 1 for the replacement.
    /// </summary>
    [GeneratedRegex("([A-Z])", RegexOptions.Compiled)]
    private static partial Regex SplitCamelCaseRegex();

    #endregion // Methods
}
