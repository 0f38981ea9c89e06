using System.Collections.Frozen;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.AspNetCore.OpenApi.Generated;

/// <summary>
/// The XML documentation comments of the running application's assemblies, by documentation id;
/// read once, on first use, from the .xml file beside each assembly.
/// </summary>
internal static class OpenApiCacheTable
{
    private static readonly Lazy<FrozenDictionary<string, XmlComment>> Table = new(Load);

    public static FrozenDictionary<string, XmlComment> Cache => Table.Value;

    private static FrozenDictionary<string, XmlComment> Load()
    {
        var comments = new Dictionary<string, XmlComment>();
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            var path = assembly.IsDynamic ? "" : Path.ChangeExtension(assembly.Location, ".xml");
            if (!File.Exists(path)) { continue; }

            foreach (var member in XDocument.Load(path).Descendants("member"))
            {
                comments[DocumentationIds.NormalizeDocId((string)member.Attribute("name")!)] = new XmlComment(
                    Text(member.Element("summary")),
                    Text(member.Element("description")),
                    Text(member.Element("remarks")),
                    Text(member.Element("returns")),
                    Text(member.Element("value")),
                    member.Elements("example").Select(Text).ToList(),
                    member.Elements("param")
                        .Select(x => new XmlParameterComment((string?)x.Attribute("name"), Text(x),
                            (string?)x.Attribute("example"), (bool?)x.Attribute("deprecated") ?? false))
                        .ToList(),
                    member.Elements("response")
                        .Select(x => new XmlResponseComment((string?)x.Attribute("code"), Text(x)))
                        .ToList());
            }
        }

        return comments.ToFrozenDictionary();
    }

    /// <summary>
    /// The element's text with its line breaks and indentation folded into single spaces.
    /// </summary>
    private static string? Text(XElement? element)
        => element is null ? null : string.Join(' ', element.Value.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
}

internal sealed record XmlComment(
    string? Summary,
    string? Description,
    string? Remarks,
    string? Returns,
    string? Value,
    List<string?> Examples,
    List<XmlParameterComment> Parameters,
    List<XmlResponseComment> Responses);

internal sealed record XmlParameterComment(string? Name, string? Description, string? Example, bool Deprecated);

internal sealed record XmlResponseComment(string? Code, string? Description);

/// <summary>
/// Documentation-comment ids as the compiler writes them: "T:", "M:" and "P:" followed by the full
/// name, with "`0" and "``0" for generic parameters and "{...}" for generic arguments.
/// </summary>
internal static class DocumentationIds
{
    public static string CreateDocumentationId(Type type) => "T:" + TypeName(Definition(type));

    public static string CreateDocumentationId(PropertyInfo property)
        => "P:" + TypeName(Definition(property.DeclaringType!)) + "." + property.Name;

    public static string CreateDocumentationId(Type containerType, string propertyName)
        => CreateDocumentationId(containerType.GetProperty(propertyName)!);

    public static string CreateDocumentationId(MethodInfo method)
    {
        // The method as declared, so that a generic type's or method's parameters read `0 and ``0.
        method = (MethodInfo)method.Module.ResolveMethod(method.MetadataToken)!;
        var parameters = method.GetParameters();
        return "M:" + TypeName(method.DeclaringType!) + "." + method.Name
            + (method.IsGenericMethod ? "``" + method.GetGenericArguments().Length : "")
            + (parameters.Length == 0 ? "" : "(" + string.Join(",", parameters.Select(x => TypeName(x.ParameterType))) + ")");
    }

    /// <summary>
    /// The compiler writes a conversion operator's return type after "~"; ids meet without it.
    /// </summary>
    public static string NormalizeDocId(string docId) => docId.Split('~')[0];

    private static Type Definition(Type type) => type.IsConstructedGenericType ? type.GetGenericTypeDefinition() : type;

    private static string TypeName(Type type)
    {
        if (type.IsGenericParameter) { return (type.DeclaringMethod is null ? "`" : "``") + type.GenericParameterPosition; }
        if (type.IsByRef) { return TypeName(type.GetElementType()!) + "@"; }
        if (type.IsPointer) { return TypeName(type.GetElementType()!) + "*"; }
        if (type.IsArray)
        {
            return TypeName(type.GetElementType()!) + (type.IsSZArray ? "[]"
                : "[" + string.Join(",", Enumerable.Repeat("0:", type.GetArrayRank())) + "]");
        }
        if (!type.IsConstructedGenericType) { return type.FullName!.Replace('+', '.'); }

        var name = TypeName(type.GetGenericTypeDefinition());
        return name[..name.LastIndexOf('`')] + "{" + string.Join(",", type.GetGenericArguments().Select(TypeName)) + "}";
    }
}
