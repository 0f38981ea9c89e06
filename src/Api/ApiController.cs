/*
 * Abstract base that routes derived controllers under api/ plus the controller name, applies the
 * response and language filters, and builds the request's OperationContext on first access, then
 * reuses it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Round.Lib.ComponentModel.Context;
using Round.Lib.Web.Extensions;
using Round.Lib.Web.Filters;

namespace Round.Lib.Web.Api
{
    [ApiController]
    [Route("api/[controller]")]
    [ApiResponseFilter]
    [LanguageFilter]
    public abstract class ApiController : ControllerBase
    {
        private OperationContext? _operationContext;

        protected OperationContext OperationContext => _operationContext ??= HttpContext.GetOperationContext();
    }
}
