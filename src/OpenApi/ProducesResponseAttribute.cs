/*
 * Declares a documented response on an action or controller, together with its example provider
 * type. Without a type, it documents ApiResponse using ApiResponseExample. With a type, the
 * response type is taken from that provider's ResponseExample<T> base class.
 */
using System.Net.Mime;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OpenApi;
using Round.Lib.Http;

namespace Round.Lib.Web.OpenApi;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class
    ProducesResponseAttribute
    : ProducesResponseTypeAttribute
{
    #region 构造
    public ProducesResponseAttribute(int statusCode = StatusCodes.Status200OK)
        : base(typeof(ApiResponse), statusCode)
    {
        ExampleProviderType = typeof(ApiResponseExample);
        StatusCode = statusCode;
    }

    public ProducesResponseAttribute(Type responseExampleType, int statusCode = StatusCodes.Status200OK)
        : base(GetResponseType(responseExampleType), statusCode)
    {
        ExampleProviderType = responseExampleType;
        StatusCode = statusCode; // Ensure the status code is set
    }

    private static Type GetResponseType(Type responseExampleType)
    {
        var baseType = responseExampleType.BaseType;
        const int MAX_DEPTH_SEARCH = 5;
        // Only five ancestors are checked. A provider deriving from ResponseExample<Order>
        // directly, or through up to four intermediate classes, yields Order. A deeper or
        // unrelated hierarchy throws ArgumentException.
        for (var i = 0; i < MAX_DEPTH_SEARCH; i++)
        {
            if (baseType == null) { break; }
            if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(ResponseExample<>))
            {
                return baseType.GenericTypeArguments[0];
            }
            baseType = baseType.BaseType;
        }
        throw new ArgumentException("Invalid response example provider type: " + responseExampleType.FullName, nameof(responseExampleType));
    }
    #endregion

    #region 属性
    /// <summary>
    /// 示例提供者
    /// </summary>
    public Type? ExampleProviderType { get; set; }
    #endregion
}
