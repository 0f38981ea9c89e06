using Microsoft.AspNetCore.Mvc;
using Round.Lib.Web.Api;

namespace Round.Lib.Web.Example.Controllers;

public class AccountController : AuthorizedApiController
{
    [HttpGet]
    public object GetUser() => new
    {
        OperationContext.UserId,
        OperationContext.UserRoles,
        OperationContext.OrganizationId,
        OperationContext.IsSysAdmin,
    };
}
