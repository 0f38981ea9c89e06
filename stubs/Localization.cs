// A working replacement for the maker's Round.Lib.Localization package, which no registry serves.
using System.Globalization;
using System.Resources;

namespace Round.Lib.Localization;

public interface ILocalizationManager
{
    /// <summary>
    /// The message under that name in the current UI culture.
    /// </summary>
    string GetString(string name);
}

/// <summary>
/// Reads messages from Localization/Messages.resx and its culture variants; a name with no message
/// gives the name itself.
/// </summary>
public class LocalizationManager : ILocalizationManager
{
    private static readonly ResourceManager Messages =
        new("Round.Lib.Localization.Messages", typeof(LocalizationManager).Assembly);

    public string GetString(string name) => Messages.GetString(name, CultureInfo.CurrentUICulture) ?? name;
}

public static class CultureUtils
{
    public static CultureInfo DefaultCulture { get; } = CultureInfo.GetCultureInfo("en");

    /// <summary>
    /// The named culture where .NET knows it as a predefined one, else DefaultCulture.
    /// </summary>
    public static CultureInfo CreateCultureOrDefault(string name)
    {
        try
        {
            return CultureInfo.GetCultureInfo(name, predefinedOnly: true);
        }
        catch (CultureNotFoundException)
        {
            return DefaultCulture;
        }
    }
}
