// A working replacement for the maker's Round.Lib.Cryptography package, which no registry serves.
using System.Security.Cryptography;
using System.Text;

namespace Round.Lib.Cryptography;

public static class HashExtensions
{
    /// <summary>
    /// Lowercase hex of the SHA-256 of the string's UTF-8 bytes.
    /// </summary>
    public static string Sha256(this string value) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
}
