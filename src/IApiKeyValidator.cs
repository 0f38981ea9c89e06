/*
 * Contract for asynchronously checking whether an API key is valid for a given client.
 */
using System.Threading.Tasks;

namespace Round.Lib.Web
{
    public interface IApiKeyValidator
    {
        Task<bool> IsValidAsync(string apiKey, string client);
    }
}
