/*
 * Adds request-body examples to the OpenAPI operation of a controller action. Each
 * ProducesRequestAttribute on the action method names an IExampleProvider type, which is
 * instantiated, serialized to indented JSON and stored under its name. The whole set is attached
 * to every media type of the request body, and a JSON body is created when the operation has none.
 */
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.OpenApi;
using Round.Lib.Core;
using IOpenApiExample = Microsoft.OpenApi.IOpenApiExample;
using OpenApiRequestBody = Microsoft.OpenApi.OpenApiRequestBody;

namespace Round.Lib.Web.OpenApi;

/// <summary>
/// Трансформер Open API документации, для встраивания примера объекта присланного в запросе.
/// </summary>
public class RequestExampleTransformer : IOpenApiOperationTransformer
{
    #region Fields

    /// <summary>
    /// Shared by every operation.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSerializerOptions =
        JsonSerializerConfigure.CreateOptions(x => x.WriteIndented = true);

    #endregion // Fields

    #region Methods

    /// <inheritdoc/>
    public async Task TransformAsync(
        OpenApiOperation operation,
        OpenApiOperationTransformerContext context,
        CancellationToken ct = default)
    {
        // Only controller actions carry the method attributes read below; other endpoints are left
        // unchanged.
        if (context.Description.ActionDescriptor is not ControllerActionDescriptor actionDescriptor)
            return;

        var producesRequestAttribute = Attribute
            .GetCustomAttributes(actionDescriptor.MethodInfo)
            .OfType<ProducesRequestAttribute>()
            .ToArray();

        if (producesRequestAttribute.Length == 0) return;

        Dictionary<string, IOpenApiExample> examples = new();
        foreach (var attr in producesRequestAttribute)
        {
            var deprecated = attr.ExampleProviderType.GetCustomAttribute<ObsoleteAttribute>() != null;
            // The provider type needs a public parameterless constructor; an [Obsolete] provider
            // gets a "[Deprecated] " prefix on its name.
            var provider = (IExampleProvider) Activator.CreateInstance(attr.ExampleProviderType)!;
            var name = (deprecated
                    ? "[Deprecated] "
                    : "") +
                provider.Name.Trim();

            var jsonNode = JsonSerializer.SerializeToNode(provider.GetExample(), JsonSerializerOptions);
            // Add throws on a repeated name, so the providers on one action need distinct names.
            examples.Add(name,
                new OpenApiExample
                {
                    Value = jsonNode,
                });
        }

        if (examples.Count == 0) return;

        if (operation.RequestBody is null)
        {
            // Without a body, a JSON object body is created so the examples have a media type to
            // attach to.
            operation.RequestBody = new OpenApiRequestBody
            {
                Content = new Dictionary<string, OpenApiMediaType>(),
            };
            operation.RequestBody.Content!.Add("application/json",
                new OpenApiMediaType { Schema = new OpenApiSchema { Type = JsonSchemaType.Object } });
        }

        // Every media type receives the same dictionary instance.
        foreach (string mediaType in operation.RequestBody.Content?.Keys ?? [])
            operation.RequestBody.Content![mediaType].Examples = examples;

        await Task.CompletedTask;
    }

    #endregion Methods
}
