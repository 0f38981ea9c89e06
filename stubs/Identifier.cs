// A working replacement for the maker's Round.Lib.Identifier package, which no registry serves.
using Round.Lib.Identifier.Abstractions;

namespace Round.Lib.Identifier.Abstractions
{
    /// <summary>
    /// A typed identifier over a plain value; Empty holds the value's default.
    /// </summary>
    public abstract record IdBase<TId, TValue>
        where TId : IdBase<TId, TValue>, new()
    {
        public static TId Empty { get; } = new();

        public TValue Value { get; init; } = default!;

        public sealed override string ToString() => $"{Value}";
    }
}

namespace Round.Lib.Identifier
{
    public sealed record SessionId : IdBase<SessionId, Guid>
    {
        public static implicit operator SessionId(string value)
            => new() { Value = Guid.TryParse(value, out var id) ? id : Guid.Empty };

        public static explicit operator string(SessionId id) => id.ToString();
    }

    public sealed record UserId : IdBase<UserId, Guid>
    {
        public static implicit operator UserId(string value)
            => new() { Value = Guid.TryParse(value, out var id) ? id : Guid.Empty };
    }

    public sealed record DeviceId : IdBase<DeviceId, string>
    {
        public static implicit operator DeviceId(string value) => new() { Value = value };
    }
}
