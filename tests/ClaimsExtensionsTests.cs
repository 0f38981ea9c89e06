using System.Security.Claims;
using Round.Lib.ComponentModel.Enums;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Tests;

public class ClaimsExtensionsTests
{
    private static ClaimsPrincipal User(params (string Type, string Value)[] claims)
        => new(new ClaimsIdentity(claims.Select(x => new Claim(x.Type, x.Value))));

    [Theory]
    [InlineData("hasSystemRole", "true", true, false)]
    [InlineData("sys", "True", true, false)]
    [InlineData("sys", "false", false, false)]
    [InlineData("hasSystemRole", "yes", false, false)]
    [InlineData("isAdmin", "true", false, true)]
    [InlineData("adm", "true", false, true)]
    [InlineData("adm", "1", false, false)]
    public void IsSysAdminAndIsAdmin_FollowTheirClaims(string type, string value, bool sysAdmin, bool admin)
    {
        var user = User((type, value));

        Assert.Equal(sysAdmin, user.IsSysAdmin());
        Assert.Equal(admin, user.IsAdmin());
    }

    [Fact]
    public void IsSysAdmin_FallsBackToSysWhenHasSystemRoleIsFalse()
    {
        Assert.True(User(("hasSystemRole", "false"), ("sys", "true")).IsSysAdmin());
    }

    [Theory]
    [InlineData(null, null)]
    [InlineData("bad", "bad")]
    public void MissingOrBadClaims_GiveUnsetAndNull(string? roleGroup, string? org)
    {
        var claims = new List<(string, string)>();
        if (roleGroup is not null) claims.Add(("roleGroup", roleGroup));
        if (org is not null) claims.Add(("org", org));
        var user = User(claims.ToArray());

        Assert.Equal(RoleGroup.Unset, user.GetRoleGroup());
        Assert.Null(user.GetOrganizationId());
        Assert.Null(user.GetUserIdString());
    }

    [Fact]
    public void GetOrganizationId_ReadsAWholeNumber()
    {
        Assert.Equal(17L, User(("org", "17")).GetOrganizationId());
    }
}
