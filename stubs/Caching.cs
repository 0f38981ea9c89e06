// A working replacement for the maker's Round.Lib.Caching package, which no registry serves.
using Microsoft.Extensions.Caching.Memory;
using Round.Lib.ComponentModel;

namespace Round.Lib.Caching;

public interface ICachingService
{
    Task<Result<T>> TryGetResultAsync<T>(string key);

    Task SetResultAsync(string key, object value, int expirationSeconds);
}

/// <summary>
/// Keeps values in the application's IMemoryCache.
/// </summary>
public class MemoryCachingService(IMemoryCache cache) : ICachingService
{
    public Task<Result<T>> TryGetResultAsync<T>(string key)
        => Task.FromResult(cache.TryGetValue(key, out var value) && value is T result
            ? new Result<T>(result)
            : new Result<T>(new Error(404, $"No {typeof(T).Name} is cached under {key}")));

    public Task SetResultAsync(string key, object value, int expirationSeconds)
    {
        cache.Set(key, value, TimeSpan.FromSeconds(expirationSeconds));
        return Task.CompletedTask;
    }
}
