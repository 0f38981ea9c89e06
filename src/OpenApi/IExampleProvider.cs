/*
 * Supplies a named example object, returned untyped through GetExample, for callers to use.
 */
namespace Round.Lib.Web.OpenApi
{
    public interface IExampleProvider
    {
        string Name { get; }
        object GetExample();
    }
}
