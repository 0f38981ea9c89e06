using System.Net;
using System.Text;
using System.Text.Json;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Round.Lib.ComponentModel;
using Round.Lib.ComponentModel.Context;
using Round.Lib.Core.Services;
using Round.Lib.Web.Example;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Tests;

/// <summary>
/// Each job of the library, through the example app as a caller joins it.
/// </summary>
public class ExampleTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    private static async Task<(HttpStatusCode Status, JsonElement Body)> SendAsync(
        HttpClient client, HttpMethod method, string url, string? body = null, params (string Name, string Value)[] headers)
    {
        var request = new HttpRequestMessage(method, url);
        if (body is not null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        foreach (var (name, value) in headers) request.Headers.Add(name, value);
        var response = await client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        return (response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement);
    }

    private Task<(HttpStatusCode Status, JsonElement Body)> GetAsync(string url, params (string, string)[] headers)
        => SendAsync(factory.CreateClient(), HttpMethod.Get, url, null, headers);

    private HttpClient ClientWith(Action<IServiceCollection> services)
        => factory.WithWebHostBuilder(x => x.ConfigureTestServices(services)).CreateClient();

    [Fact]
    public async Task OperationContext_CarriesTheRequestHeaders()
    {
        var sessionId = Guid.NewGuid().ToString();
        var (status, body) = await GetAsync("/api/example/context",
            ("x-client-id", "partner"), ("x-client-type", "webapp"), ("x-client-version", "2.1"),
            ("x-device-id", "device-1"), ("x-os-name", "Android"), ("x-language", "ru"),
            ("Origin", "https://shop.example"), ("x-session-id", sessionId));

        Assert.Equal(HttpStatusCode.OK, status);
        var context = body.GetProperty("operationContext");
        Assert.Equal("partner", context.GetProperty("clientId").GetString());
        Assert.Equal((int)ApiClient.WebApp, context.GetProperty("clientType").GetInt32());
        Assert.Equal("2.1", context.GetProperty("clientVersion").GetString());
        Assert.Equal("device-1", context.GetProperty("deviceId").GetProperty("value").GetString());
        Assert.Equal("Android", context.GetProperty("os").GetProperty("name").GetString());
        Assert.Equal("ru", context.GetProperty("language").GetString());
        Assert.Equal(sessionId, context.GetProperty("sessionId").GetProperty("value").GetString());
        Assert.Equal("shop.example", body.GetProperty("webHost").GetString());
    }

    [Fact]
    public async Task AuthorizedController_NeedsAValidTokenAndReadsItsClaims()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await GetAsync("/api/account")).Status);

        var key = factory.Services.GetRequiredService<IConfiguration>()["Jwt:SigningKey"]!;
        var userId = Guid.NewGuid();
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object>
            {
                ["sub"] = userId.ToString(), ["roleName"] = "manager", ["org"] = "7", ["sys"] = "true",
            },
            SigningCredentials = new SigningCredentials(
                new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256),
        });

        var (status, body) = await GetAsync("/api/account", ("Authorization", "Bearer " + token));

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(userId.ToString(), body.GetProperty("userId").GetProperty("value").GetString());
        Assert.Equal("manager", body.GetProperty("userRoles")[0].GetString());
        Assert.Equal(7, body.GetProperty("organizationId").GetInt64());
        Assert.True(body.GetProperty("isSysAdmin").GetBoolean());
    }

    private class PartnerKeyValidator : IApiKeyValidator
    {
        public Task<bool> IsValidAsync(string apiKey, string client)
            => Task.FromResult(apiKey == "partner-key" && client == "partner");
    }

    [Fact]
    public async Task ApiKey_PassesTheConfiguredKeyOrWhatTheValidatorAccepts()
    {
        foreach (var headers in new[] { Array.Empty<(string, string)>(), [("API-Key", "wrong")] })
        {
            var (status, body) = await GetAsync("/api/example/secret", headers);
            Assert.Equal(HttpStatusCode.Unauthorized, status);
            Assert.Equal(401, body.GetProperty("errorCode").GetInt32());
            Assert.Equal("Authorization is required.", body.GetProperty("message").GetString());
        }

        Assert.Equal(HttpStatusCode.OK, (await GetAsync("/api/example/secret", ("API-Key", "example-api-key"))).Status);

        var client = ClientWith(x => x.AddSingleton<IApiKeyValidator, PartnerKeyValidator>());
        var partner = await SendAsync(client, HttpMethod.Get, "/api/example/secret", null,
            ("API-Key", "partner-key"), ("x-client-id", "partner"));
        Assert.Equal(HttpStatusCode.OK, partner.Status);
    }

    [Fact]
    public async Task RequestCaching_ReplaysPerArgumentButNotForSwagger()
    {
        async Task<string?> ValueAsync(int id, params (string, string)[] headers)
            => (await GetAsync($"/api/example/cached/{id}", headers)).Body.GetProperty("value").GetString();

        Assert.Equal(await ValueAsync(101), await ValueAsync(101));
        Assert.NotEqual(await ValueAsync(101), await ValueAsync(102));
        Assert.NotEqual(await ValueAsync(103, ("x-client-type", "swagger")), await ValueAsync(103, ("x-client-type", "swagger")));
    }

    [Fact]
    public async Task InvalidModel_GivesTheInvalidInputDataErrorWithFieldErrors()
    {
        var (status, body) = await SendAsync(factory.CreateClient(), HttpMethod.Post, "/api/example/items", "{}");

        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal(400, body.GetProperty("error").GetProperty("errorCode").GetInt32());
        Assert.Equal(1, body.GetProperty("validationErrors").GetProperty("name").GetArrayLength());
    }

    [Theory]
    [InlineData(401, HttpStatusCode.Unauthorized)]
    [InlineData((int)ExampleErrorCodes.ClientVersionOutdated, HttpStatusCode.UnprocessableEntity)]
    public async Task ErrorResponse_SetsTheStatusFromItsCode(int code, HttpStatusCode expected)
    {
        var (status, body) = await GetAsync($"/api/errors/{code}");

        Assert.Equal(expected, status);
        Assert.Equal(code, body.GetProperty("error").GetProperty("errorCode").GetInt32());
    }

    [Theory]
    [InlineData("ru", "ru")]
    [InlineData("klingon", "en")]
    public async Task Language_RunsTheActionUnderTheRequestedOrDefaultCulture(string language, string culture)
    {
        var (_, body) = await GetAsync("/api/example/context", ("x-language", language));

        Assert.Equal(culture, body.GetProperty("culture").GetString());
    }

    private class ThrowingClientVersionService : IClientVersionService
    {
        public Task<Result> VerifyVersionAsync(Version version) => throw new InvalidOperationException("down");
    }

    [Fact]
    public async Task ClientVersion_RefusesOldClientsUnlessTheCheckFails()
    {
        var (status, body) = await GetAsync("/api/example/version", ("x-client-version", "1.5"));
        Assert.Equal(HttpStatusCode.UnprocessableEntity, status);
        Assert.Equal((int)ExampleErrorCodes.ClientVersionOutdated, body.GetProperty("error").GetProperty("errorCode").GetInt32());

        Assert.Equal(HttpStatusCode.OK, (await GetAsync("/api/example/version", ("x-client-version", "2.0"))).Status);

        var client = ClientWith(x => x.AddClientVersionService<ThrowingClientVersionService>());
        var broken = await SendAsync(client, HttpMethod.Get, "/api/example/version", null, ("x-client-version", "1.5"));
        Assert.Equal(HttpStatusCode.OK, broken.Status);
    }

    [Fact]
    public async Task SessionLogger_PutsTheSessionIdOnLogEvents()
    {
        var client = factory.CreateClient();
        var root = ((Hierarchy)LogManager.GetRepository(typeof(Program).Assembly)).Root;
        var memory = new MemoryAppender();
        root.AddAppender(memory);
        var sessionId = Guid.NewGuid().ToString();
        try
        {
            await SendAsync(client, HttpMethod.Get, "/api/example/context", null, ("x-session-id", sessionId));
        }
        finally
        {
            root.RemoveAppender(memory);
        }

        var logged = Assert.Single(memory.GetEvents(), x => x.RenderedMessage == "Operation context requested");
        Assert.Equal(sessionId, logged.LookupProperty("sessionId")?.ToString());
    }
}
