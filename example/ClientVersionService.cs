using Round.Lib.ComponentModel;
using Round.Lib.Core.Services;

namespace Round.Lib.Web.Example;

/// <summary>
/// The example's own errors, answered with 422.
/// </summary>
public enum ExampleErrorCodes
{
    ClientVersionOutdated = 1001,
}

/// <summary>
/// Refuses client versions below ClientVersion:Lowest from configuration.
/// </summary>
public class ClientVersionService(IConfiguration configuration) : IClientVersionService
{
    public Task<Result> VerifyVersionAsync(Version version)
        => Task.FromResult(version < Version.Parse(configuration["ClientVersion:Lowest"]!)
            ? new Result(new Error((int)ExampleErrorCodes.ClientVersionOutdated, "This client version is no longer supported."))
            : new Result());
}
