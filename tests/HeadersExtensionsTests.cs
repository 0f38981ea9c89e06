/*
 * Checks the header readers on a HeaderDictionary, setting each header only when the case gives
 * one so the missing-header path is covered too.
 */
using Microsoft.AspNetCore.Http;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Tests;

public class HeadersExtensionsTests
{
    /// <summary>
    /// A bare 5 reads as 5.0, and junk text or no header falls back to 0.0.
    /// </summary>
    [Theory]
    [InlineData("2.1", "2.1")]
    [InlineData("5", "5.0")]
    [InlineData("junk", "0.0")]
    [InlineData(null, "0.0")]
    public void GetAsVersion_ReadsDottedOrWholeVersions(string? header, string expected)
    {
        var headers = new HeaderDictionary();
        if (header is not null) headers["x-client-version"] = header;

        Assert.Equal(Version.Parse(expected), headers.GetAsVersion("x-client-version"));
    }

    [Theory]
    [InlineData("round-android-app", "round")]
    [InlineData("round-web-app", "round")]
    [InlineData("partner", "partner")]
    [InlineData(null, "")]
    public void GetClientId_CollapsesTheAppIds(string? header, string expected)
    {
        var headers = new HeaderDictionary();
        if (header is not null) headers["x-client-id"] = header;

        // Both app ids collapse to one id, other ids pass through unchanged, and no header gives
        // an empty string, not null.
        Assert.Equal(expected, headers.GetClientId());
    }

    [Theory]
    [InlineData("42", 42L)]
    [InlineData("forty", null)]
    [InlineData(null, null)]
    public void GetOID_IsNullUnlessAWholeNumber(string? header, long? expected)
    {
        var headers = new HeaderDictionary();
        if (header is not null) headers["x-oid"] = header;

        Assert.Equal(expected, headers.GetOID());
    }
}
