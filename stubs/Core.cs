// A working replacement for the maker's Round.Lib.Core package, which no registry serves.
using System.Text.Json;
using Round.Lib.ComponentModel;

namespace Round.Lib.Core
{
    public static class JsonSerializerConfigure
    {
        /// <summary>
        /// Web defaults (camelCase names) with the caller's change applied.
        /// </summary>
        public static JsonSerializerOptions CreateOptions(Action<JsonSerializerOptions> configure)
        {
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            configure(options);
            return options;
        }
    }
}

namespace Round.Lib.Core.Extensions
{
    public static class StringExtensions
    {
        public static string? NullIfEmpty(this string? value) => string.IsNullOrEmpty(value) ? null : value;

        public static string? NullIfEmptyOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value) ? null : value;
    }
}

namespace Round.Lib.Core.Services
{
    /// <summary>
    /// Decides whether a client version may call the API; the application implements it.
    /// </summary>
    public interface IClientVersionService
    {
        Task<Result> VerifyVersionAsync(Version version);
    }
}
