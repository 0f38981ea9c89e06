// A working replacement for the maker's Round.Lib.ComponentModel package, which no registry serves.
using Round.Lib.Localization;

namespace Round.Lib.ComponentModel
{
    /// <summary>
    /// An error: its numeric code and its message.
    /// </summary>
    public class Error(int errorCode, string message)
    {
        public int ErrorCode { get; } = errorCode;

        public string Message { get; } = message;
    }

    /// <summary>
    /// The outcome of an operation: no error, or the error that stopped it.
    /// </summary>
    public class Result(Error? error = null)
    {
        public Error? Error { get; } = error;

        public bool HasError => Error is not null;
    }

    /// <summary>
    /// The outcome of an operation that gives a value.
    /// </summary>
    public class Result<T> : Result
    {
        public Result(T value) => Value = value;

        public Result(Error error) : base(error) { }

        public T? Value { get; }
    }
}

namespace Round.Lib.ComponentModel.Errors
{
    /// <summary>
    /// System errors; each value is the HTTP status code it is answered with.
    /// </summary>
    public enum SystemErrorCodes
    {
        InvalidInputData = 400,
        Unauthorized = 401,
    }
}

namespace Round.Lib.ComponentModel.Extensions
{
    public static class LocalizationManagerExtensions
    {
        /// <summary>
        /// The error of an error enum value: its number and its localized message.
        /// </summary>
        public static Error GetError(this ILocalizationManager localizationManager, Enum code)
            => new(Convert.ToInt32(code), localizationManager.GetString(code.ToString()));
    }
}

namespace Round.Lib.ComponentModel.Enums
{
    public enum RoleGroup { Unset }

    public enum ApiArea { Public, Admin }
}

namespace Round.Lib.ComponentModel.Context
{
    public interface IOperationContext
    {
        Uri? Origin { get; }

        Uri? Referer { get; }
    }

    /// <summary>
    /// Who calls, from which client and device, within one request.
    /// </summary>
    public class OperationContext : IOperationContext
    {
        public long? OrganizationId { get; init; }
        public string? OrganizationCode { get; init; }
        public string? OrganizationName { get; init; }
        public string? OrganizationFullName { get; init; }
        public Identifier.DeviceId DeviceId { get; init; } = Identifier.DeviceId.Empty;
        public string? DeviceType { get; init; }
        public string? DeviceModel { get; init; }
        public string? DeviceManufacturer { get; init; }
        public string? DeviceScreen { get; init; }
        public string? ClientId { get; init; }
        public ApiClient ClientType { get; init; }
        public string? ClientName { get; init; }
        public Version ClientVersion { get; init; } = new();
        public Identifier.UserId UserId { get; init; } = Identifier.UserId.Empty;
        public string? UserName { get; init; }
        public string[] UserRoles { get; init; } = [];
        public bool UserAuthenticated { get; init; }
        public bool IsSysAdmin { get; init; }
        public bool IsAdmin { get; init; }
        public Identifier.SessionId SessionId { get; init; } = Identifier.SessionId.Empty;
        public Uri? Origin { get; init; }
        public Uri? Referer { get; init; }
        public OS OS { get; init; } = new();
        public CPU CPU { get; init; } = new();
        public string? RemoteIpAddress { get; init; }
        public string? Language { get; init; }
        public string? CountryCode { get; init; }
        public RequestMode RequestMode { get; init; }
        public Enums.ApiArea Area { get; init; }
        public ApiClient Client { get; init; }
        public string? UserRole { get; init; }
        public Enums.RoleGroup RoleGroup { get; init; }
        public bool HasSystemRole { get; init; }
    }

    public class OS
    {
        public string? Name { get; init; }
        public Version? Version { get; init; }
    }

    public class CPU
    {
        public string? Architecture { get; init; }
    }

    /// <summary>
    /// The kind of client that calls the API (the spelling "Undefinded" is the code's own).
    /// </summary>
    public enum ApiClient { Undefinded, Swagger, WebApp, AndroidApp }

    public enum RequestMode { Undefinded }

    public static class ApiClientUtils
    {
        /// <summary>
        /// The client of that name, case ignored; Undefinded for any other value.
        /// </summary>
        public static ApiClient GetClientType(string name)
            => Enum.GetValues<ApiClient>()
                .FirstOrDefault(x => string.Equals(x.ToString(), name, StringComparison.OrdinalIgnoreCase));
    }
}
