/*
 * A repeatable attribute for classes and methods that only stores the type supplying a request
 * example.
 */
using System.Net.Mime;
using Microsoft.AspNetCore.Mvc;

namespace Round.Lib.Web.OpenApi;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class ProducesRequestAttribute : Attribute
{
    public ProducesRequestAttribute(Type exampleType)
    {
        ExampleProviderType = exampleType;
    }
    #region 属性
    /// <summary>
    /// 示例提供者
    /// </summary>
    public Type ExampleProviderType { get; set; }
    #endregion
}
