using log4net;
using Microsoft.AspNetCore.Http;
using Round.Lib.Web.Extensions;

namespace Round.Lib.Web.Middleware;

/// <summary>
///     Логгер сессии в log4net.
/// </summary>
/// <param name="next">Посредник <see cref="RequestDelegate" />.</param>
public class SessionLoggerMiddleware(RequestDelegate next)
{
    #region Methods

    /// <summary>
    ///     Инвокер.
    /// </summary>
    /// <param name="context">Контекст HTTP.</param>
    /// <returns>Задача.</returns>
    public async Task Invoke(HttpContext context)
    {
        var sessionId = context.Request.Headers.GetSessionId();
        // The session id stays on the log4net logical context stack for the whole downstream
        // pipeline and is popped when the scope is disposed, even on exception.
        using (LogicalThreadContext.Stacks["sessionId"].Push((string) sessionId))
            await next.Invoke(context);
    }

    #endregion // Methods
}
