/*
 * Checks the operation context built from an HTTP context, and the web-host lookup both on the
 * HTTP context directly and through the operation context built from it.
 */
using Microsoft.AspNetCore.Http;
using Round.Lib.ComponentModel.Context;
using Round.Lib.ComponentModel.Enums;
using Round.Lib.Localization;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Tests;

public class HttpContextExtensionsTests
{
    [Fact]
    public void GetOperationContext_OnNoContextGivesItsDefaults()
    {
        // A null context still yields a full set of defaults, with empty ids and no roles, rather
        // than an exception.
        var context = ((HttpContext)null!).GetOperationContext();

        Assert.Equal(ApiClient.Undefinded, context.ClientType);
        Assert.Equal(string.Empty, context.ClientId);
        Assert.Equal(new Version(), context.ClientVersion);
        Assert.Equal(Guid.Empty, context.SessionId.Value);
        Assert.Equal(Guid.Empty, context.UserId.Value);
        Assert.Equal(CultureUtils.DefaultCulture.Name, context.Language);
        Assert.Equal(ApiArea.Public, context.Area);
        Assert.Equal(RoleGroup.Unset, context.RoleGroup);
        Assert.Empty(context.UserRoles);
        Assert.False(context.UserAuthenticated);
    }

    /// <summary>
    /// Origin wins when it parses as a URL, a malformed Origin falls back to Referer, and with
    /// neither header the host is null; only the host part is returned, never the scheme or path.
    /// </summary>
    [Theory]
    [InlineData("https://origin.example", "https://referer.example/page", "origin.example")]
    [InlineData(null, "https://referer.example/page", "referer.example")]
    [InlineData("not a url", "https://referer.example/page", "referer.example")]
    [InlineData(null, null, null)]
    public void GetWebHost_PrefersOriginOverReferer(string? origin, string? referer, string? expected)
    {
        var context = new DefaultHttpContext();
        if (origin is not null) context.Request.Headers.Origin = origin;
        if (referer is not null) context.Request.Headers.Referer = referer;

        Assert.Equal(expected, context.GetWebHost());
        Assert.Equal(expected, context.GetOperationContext().GetWebHost());
    }
}
