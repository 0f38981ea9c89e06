/*
 * Derived controllers inherit ApiController's routing, filters and operation context, and
 * Authorize requires an authenticated user for every action.
 */
using Microsoft.AspNetCore.Authorization;
using Round.Lib.ComponentModel.Context;
using Microsoft.Extensions.DependencyInjection;
using Round.Lib.Web.Extensions;


namespace Round.Lib.Web.Api
{
    [Authorize]
    public abstract class AuthorizedApiController : ApiController
    {
        protected AuthorizedApiController()
        {
        }
    }
}
