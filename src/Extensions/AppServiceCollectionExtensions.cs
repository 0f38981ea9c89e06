/*
 * Registers a chosen IClientVersionService implementation, which ClientVersionFilter resolves on
 * each request.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Round.Lib.Core.Services;

namespace Round.Lib.Web.Extensions;

/// <summary>
///     Расширения для поддержки сервисов в Web-приложении.<br />
///     <see cref="IServiceCollection" />.
/// </summary>
public static class AppServiceCollectionExtensions
{
    #region Functions

    public static IServiceCollection AddClientVersionService<T>(
        this IServiceCollection services,
        ServiceLifetime lifetime = ServiceLifetime.Scoped)
        where T : class, IClientVersionService
    {
        // Replace removes the first existing IClientVersionService registration and adds this one,
        // so an earlier default is swapped out rather than duplicated. With no existing
        // registration it just adds. The lifetime defaults to Scoped.
        return services.Replace(
            new ServiceDescriptor(
                typeof(IClientVersionService),
                typeof(T),
                lifetime
            )
        );
    }

    #endregion // Functions
}
