namespace Round.Lib.Web.OpenApi;

/// <summary>
/// GetExample reads the abstract Request once and caches it, so later calls return that same
/// object.
/// </summary>
public abstract class RequestExample<TRequest> : IExampleProvider
    where TRequest : class
{
    private TRequest? _request;

    protected abstract TRequest Request { get; }

    public virtual string Name => GetType()
        .Name;

    object IExampleProvider.GetExample()
    {
        return _request ??= Request;
    }

    /// <summary>
    /// Two dashless GUIDs followed by padding, giving a 66-character string.
    /// </summary>
    protected static string NewBase64 => $"{Guid.NewGuid():N}{Guid.NewGuid():N}==";

    protected static string NewGuidString => Guid.NewGuid()
        .ToString("D");

    protected static Guid NewGuid => Guid.NewGuid();
}
