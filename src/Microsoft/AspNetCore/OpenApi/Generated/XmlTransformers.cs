using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Net.Mime;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Metadata;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.OpenApi;

namespace Microsoft.AspNetCore.OpenApi.Generated;

[System.CodeDom.Compiler.GeneratedCode("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.11.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.11.0")]
internal sealed class DocumentationOperationTransformer : IOpenApiOperationTransformer
{
    public Task TransformAsync(OpenApiOperation operation, OpenApiOperationTransformerContext context, CancellationToken cancellationToken)
    {
        var methodInfo = context.Description.ActionDescriptor is ControllerActionDescriptor descriptor
            ? descriptor.MethodInfo
            : context.Description.ActionDescriptor.EndpointMetadata.OfType<MethodInfo>().SingleOrDefault();
        if (methodInfo is null) { return Task.CompletedTask; }

        if (OpenApiCacheTable.Cache.TryGetValue(DocumentationIds.NormalizeDocId(DocumentationIds.CreateDocumentationId(methodInfo)), out var methodComment))
        {
            if (methodComment.Summary is not null) { operation.Summary = methodComment.Summary; }
            if (methodComment.Description is not null) { operation.Description = methodComment.Description; }
            if (methodComment.Remarks is not null) { operation.Description = methodComment.Remarks; }

            if (methodComment.Parameters is { Count: > 0 })
            {
                foreach (var parameterComment in methodComment.Parameters)
                {
                    var parameter = operation.Parameters?.SingleOrDefault(parameter => parameter.Name == parameterComment.Name);
                    if (parameter != null)
                    {
                        var source = UnwrapOpenApiParameter(parameter);
                        source.Description = parameterComment.Description;
                        if (parameterComment.Example is not null)
                        {
                            source.Example = parameterComment.Example.Parse();
                        }
                        source.Deprecated = parameterComment.Deprecated;
                    }
                    // 如果 Parameter 为空，则可能指向了Body
                    else if (operation.RequestBody is { } requestBody)
                    {
                        requestBody.Description = parameterComment.Description;
                        if (parameterComment.Example is not null)
                        {
                            var mediaTypes = requestBody?.Content?.Values;
                            if (mediaTypes is not null)
                            {
                                foreach (var mediaType in mediaTypes)
                                {
                                    mediaType.Example = parameterComment.Example.Parse();
                                }
                            }
                        }
                    }
                }
            }

            if (methodComment.Returns is not null)
            {
                if (operation.Responses is { Count: 1 })
                {
                    // 使用 XML 注释的 <returns> 节点补充成功响应的描述
                    operation.Responses.First()
                        .Value.Description =
                        methodComment.Returns;
                }
            }

            // 一元素对印一节点，可直接查表
            if (methodComment.Responses is { Count: > 0 })
            {
                if (operation.Responses is { Count: > 0 })
                {
                    foreach (var response in operation.Responses)
                    {
                        var xmlResponse = methodComment.Responses.SingleOrDefault(xmlResponse => xmlResponse.Code == response.Key);
                        if (xmlResponse is not null) { response.Value.Description = xmlResponse.Description; }
                    }
                }
            }
        }

        // 为每个参数从 XML 文档中查找描述
        foreach (var parameter in context.Description.ParameterDescriptions)
        {
            // Handle property based parameters (e.g. [AsParameters] or [FromRoute], [FromBody], etc.)
            if (parameter.ModelMetadata is ModelMetadata
                {
                    MetadataKind: ModelMetadataKind.Property,
                    ContainerType: not null,
                    PropertyName: not null
                } metadata &&
                OpenApiCacheTable.Cache.TryGetValue(DocumentationIds.NormalizeDocId(DocumentationIds.CreateDocumentationId(metadata.ContainerType,
                        metadata.PropertyName)),
                    out var propsComment))
            {
                var operationParameter = operation.
                    Parameters?.SingleOrDefault(p => p.
                        Name == metadata.Name);

                var description = propsComment.Summary;

                if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(propsComment.Value))
                {
                    description = description + "\n" + propsComment.Value;
                }
                else if (string.IsNullOrEmpty(description))
                {
                    description = propsComment.Value;
                }

                if (operationParameter is null)
                {
                    if (operation.
                            RequestBody is not null)
                    {
                        operation.
                            RequestBody.
                            Description = description;

                        var example = propsComment.Examples?.FirstOrDefault();

                        if (example is not null)
                        {
                            var mediaTypes = operation.
                                RequestBody.
                                Content?.
                                Values;
                            if (mediaTypes is not null)
                            {
                                var jsonNode = example.Parse();
                                foreach (var mediaType in mediaTypes)
                                {
                                    mediaType.Example = jsonNode;
                                }
                            }
                        }
                    }
                }
                else
                {
                    var source = UnwrapOpenApiParameter(operationParameter);
                    if (source != null)
                    {
                        source.Description = description;

                        var example = propsComment.Examples?.FirstOrDefault();

                        if (example is not null)
                        {
                            source.Example = example.Parse();
                        }
                    }
                }
            }
        }

        return Task.CompletedTask;
    }

    private static OpenApiParameter UnwrapOpenApiParameter(IOpenApiParameter sourceParameter)
    {
        switch (sourceParameter)
        {
            case OpenApiParameterReference parameterReference:
                if (parameterReference.Target is OpenApiParameter targetParameter)
                {
                    return targetParameter;
                }
                throw new InvalidOperationException("The input schema must be an OpenApiParameter or OpenApiParameterReference.");
            case OpenApiParameter parameter:
                return parameter;
            default:
                throw new InvalidOperationException("The input schema must be an OpenApiParameter or OpenApiParameterReference.");
        }
    }
}

[System.CodeDom.Compiler.GeneratedCode("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.11.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.11.0")]
internal sealed class DocumentationSchemaTransformer : IOpenApiSchemaTransformer
{
    public Task TransformAsync(OpenApiSchema schema, OpenApiSchemaTransformerContext context, CancellationToken cancellationToken)
    {
        var typeDocKey = DocumentationIds.NormalizeDocId(DocumentationIds.CreateDocumentationId(context.JsonTypeInfo.Type));
        if (OpenApiCacheTable.Cache.TryGetValue(typeDocKey, out var classComment))
        {
            schema.Description = classComment.Summary;
            if (classComment.Examples?.FirstOrDefault() is { } example)
            {
                schema.Example = example.Parse();
            }
        }

        // 如果不是属性/参数级别，跳过后续处理
        if (context.JsonPropertyInfo is null)
            return Task.CompletedTask;

        // 检查 JsonPropertyInfo 来源
        if (context.JsonPropertyInfo.AttributeProvider is not PropertyInfo propInfo)
            return Task.CompletedTask;

        var docKey = DocumentationIds.NormalizeDocId(DocumentationIds.CreateDocumentationId(propInfo));

        // 读表（全局缓存）
        if (!OpenApiCacheTable.Cache.TryGetValue(docKey, out var propComment))
            return Task.CompletedTask;

        var description = propComment.Summary;

        if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(propComment.Value))
        {
            description = description + "\n" + propComment.Value;
        }
        else if (string.IsNullOrEmpty(description))
        {
            description = propComment.Value;
        }

        // 写入 OpenAPI Schema
        // 检查是否被标记为 RefSchemaId
        if (schema.Metadata != null &&
            schema.Metadata.TryGetValue("x-schema-id", out var schemaIdObj) &&
            schemaIdObj is string schemaId &&
            !string.IsNullOrEmpty(schemaId))
        {
            // x-ref-description 与 x-ref-example
            // 如果有描述，存入元数据
            if (!string.IsNullOrEmpty(description))
            {
                schema.Metadata["x-ref-description"] = description;
            }

            if (propComment.Examples?.FirstOrDefault() is { } example)
            {
                schema.Metadata["x-ref-example"] = example.Parse();
            }
        }
        else
        {
            schema.Description = description;
            if (propComment.Examples?.FirstOrDefault() is { } example)
            {
                schema.Example = example.Parse();
            }
        }

        return Task.CompletedTask;
    }
}

[System.CodeDom.Compiler.GeneratedCode("Microsoft.AspNetCore.OpenApi.SourceGenerators, Version=10.0.11.0, Culture=neutral, PublicKeyToken=adb9793829ddae60", "10.0.11.0")]
internal static class JsonNodeExtensions
{
    public static JsonNode? Parse(this string json)
    {
        if (json == null) { return null; }
        try
        {
            // 尝试按标准 JSON 解析（如数字、true/false、带引号的字符串、数组或对象）
            // 这解决了布尔类型生成的 "true": {} 问题
            return JsonNode.Parse(json);
        }
        catch (JsonException)
        {
            try
            {
                // 智能回退：如果包裹引号后是有效的，说明原字符串是带引号的合法内容
                var testJson = $"\"{json.Replace("\"", "\\\"")}\"";
                return JsonNode.Parse(testJson);
            }
            catch (JsonException)
            {
                // 放弃解析：如果连字符串都不合法，或者写法极度混乱，不生成 Example
                return null;
            }
        }
    }
}
