/*
 * Declares an ApiResponse error response on an action or controller and takes its HTTP status from
 * an enum error code.
 */
using System.Net.Mime;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Round.Lib.ComponentModel.Errors;

namespace Round.Lib.Web.OpenApi;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class ProducesErrorResponseAttribute : ProducesResponseTypeAttribute
{
    public ProducesErrorResponseAttribute(object obj)
        : base(typeof(Http.ApiResponse), GetStatusCode(obj))
    {
        ErrorCode = AsEnum(obj);
    }
    public System.Enum ErrorCode { get; }

    private static int GetStatusCode(object obj)
    {
        var e = AsEnum(obj);
        var code = Convert.ToInt32(e);
        // A number defined in SystemErrorCodes is used directly as the status. Any other number,
        // for example a custom code 1001, is documented as 422.
        return !Enum.IsDefined<SystemErrorCodes>((SystemErrorCodes)code) ? StatusCodes.Status422UnprocessableEntity : code;
    }

    private static System.Enum AsEnum(object obj)
    {
        if (obj is Enum e)
        {
            return e;
        }

        // A non-enum argument fails when the attribute is constructed.
        throw new ArgumentException("Error code is not Enum type: " + obj.GetType().FullName, nameof(obj));
    }
}
