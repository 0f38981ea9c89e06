/*
 * Same routing, filters and lazily built OperationContext as ApiController, but without
 * [ApiController], so ASP.NET Core's automatic 400 responses for invalid models and binding-source
 * inference do not apply.
 */
using Microsoft.AspNetCore.Mvc;
using Round.Lib.ComponentModel.Context;
using Microsoft.AspNetCore.Http;
using Round.Lib.Web.Extensions;
using Round.Lib.Web.Filters;
using Microsoft.AspNetCore.Authorization;

namespace Round.Lib.Web.Api
{
    [Route("api/[controller]")]
    [ApiResponseFilter]
    [LanguageFilter]
    public abstract class ApiControllerBase : ControllerBase
    {
        private OperationContext? _operationContext;

        protected OperationContext OperationContext => _operationContext ??= HttpContext.GetOperationContext();
    }
}
