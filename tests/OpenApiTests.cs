/*
 * Runs the example app in memory through WebApplicationFactory, fetches its generated OpenAPI JSON
 * and walks it by property name to check examples and descriptions. Each test asks for a fresh
 * client and document, so the tests share only the class fixture's host. GetProperty throws on any
 * missing key, so a renamed path, status code or example name fails the test before its asserts
 * run.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Round.Lib.Web.Tests;

/// <summary>
/// The example's OpenAPI document, as the library's transformers shape it.
/// </summary>
public class OpenApiTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private async Task<JsonElement> DocumentAsync()
        => JsonDocument.Parse(await factory.CreateClient().GetStringAsync("/openapi/v1.json")).RootElement;

    /// <summary>
    /// Follows responses, status code, JSON content and the named example down to its value, so one
    /// call checks an example under any response code.
    /// </summary>
    private static JsonElement Example(JsonElement operation, string status, string name)
        => operation.GetProperty("responses").GetProperty(status).GetProperty("content")
            .GetProperty("application/json").GetProperty("examples").GetProperty(name).GetProperty("value");

    [Fact]
    public async Task Examples_ShowOnTheRequestBodyAndUnderEachResponseCode()
    {
        var paths = (await DocumentAsync()).GetProperty("paths");
        var post = paths.GetProperty("/api/Example/items").GetProperty("post");

        var request = post.GetProperty("requestBody").GetProperty("content").GetProperty("application/json")
            .GetProperty("examples").GetProperty("ItemRequestExample").GetProperty("value");
        Assert.Equal("Notebook", request.GetProperty("name").GetString());
        Assert.Equal("Notebook", Example(post, "200", "ItemResponseExample").GetProperty("data").GetProperty("name").GetString());
        var invalid = Example(post, "400", "InvalidInputData").GetProperty("error");
        Assert.Equal(400, invalid.GetProperty("errorCode").GetInt32());
        Assert.Equal("Invalid input data", invalid.GetProperty("message").GetString());

        var version = paths.GetProperty("/api/Example/version").GetProperty("get");
        Assert.Equal(1001, Example(version, "422", "ClientVersionOutdated").GetProperty("error").GetProperty("errorCode").GetInt32());
    }

    [Fact]
    public async Task Documentation_ComesFromTheXmlComments()
    {
        var document = await DocumentAsync();
        // The route template keeps its braces, so the path key must match {id} literally.
        var cached = document.GetProperty("paths").GetProperty("/api/Example/cached/{id}").GetProperty("get");

        Assert.Equal("A value kept for a minute per id.", cached.GetProperty("summary").GetString());
        // The first entry of the parameters array is taken as the id parameter, which holds only
        // while it is listed first.
        Assert.Equal("Which cached value to read.", cached.GetProperty("parameters")[0].GetProperty("description").GetString());
        Assert.Equal("The id and the value cached for it.", cached.GetProperty("responses").GetProperty("200").GetProperty("description").GetString());
        Assert.Equal("The item's name, shown to buyers.", document.GetProperty("components").GetProperty("schemas")
            .GetProperty("ItemModel").GetProperty("properties").GetProperty("name").GetProperty("description").GetString());
    }
}
