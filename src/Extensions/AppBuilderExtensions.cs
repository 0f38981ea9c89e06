using Microsoft.AspNetCore.Builder;
using Round.Lib.Web.Middleware;

namespace Round.Lib.Web.Extensions;

/// <summary>
///     Расширения для поддержки middleware в Web-приложении.<br />
///     <see cref="IApplicationBuilder" />.
/// </summary>
public static class AppBuilderExtensions
{
    #region Functions

    /// <summary>
    ///     Добавить использование middleware SessionLogger.
    /// </summary>
    /// <param name="app">Web-приложение.</param>
    /// <returns>Приложение.</returns>
    public static IApplicationBuilder UseSessionLogger(this IApplicationBuilder app)
    {
        // Register this early so that later middleware and the controllers log with the session
        // id.
        app.UseMiddleware<SessionLoggerMiddleware>();
        return app;
    }

    #endregion // Functions
}
