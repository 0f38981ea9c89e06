/*
 * Caches the results of controller actions, keyed by action and argument set, for a configured
 * number of seconds. Before the action runs, a key is built from the action's display name and a
 * SHA-256 hash of its JSON-serialized arguments. A hit short-circuits the action, and a miss
 * records the hash in HttpContext.Items. After the result executes, a 2xx ObjectResult is written
 * under the same key, but only when the miss recorded it. Requests whose client type is Swagger
 * skip both reading and writing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Round.Lib.ComponentModel.Context;
using Round.Lib.Cryptography;
using Round.Lib.Web.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Round.Lib.Caching;
using Newtonsoft.Json;
using System.Linq;
using System;
using System.Threading.Tasks;

namespace Round.Lib.Web.Caching
{
    public class RequestCachingAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Items key that carries the argument hash from the action stage to the result stage of
        /// the same request; its presence marks a miss whose result should be stored.
        /// </summary>
        private const string RequestCachingKey = "request_caching_key";

        public int ExpirationSeconds { get; set; }

        public RequestCachingAttribute(int expirationSeconds)
        {
            ExpirationSeconds = expirationSeconds;
        }

        public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (next == null)
                throw new ArgumentNullException(nameof(next));

            if(context.HttpContext.Request.Headers.GetClientType() != ApiClient.Swagger)
                await TrySetResultFromCacheAsync(context);

            OnActionExecuting(context);

            // OnActionExecuting still runs on a hit, but with a cached result already set next()
            // is not invoked, so the action body is skipped and the pipeline goes straight to
            // result execution.
            if (context.Result == null)
                OnActionExecuted(await next());
        }

        public override async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (next == null)
                throw new ArgumentNullException(nameof(next));

            OnResultExecuting(context);
            if (!context.Cancel)
            {
                OnResultExecuted(await next());
                // Storing happens after next(), so the result has executed and the response status
                // code checked in TryAddResultToCacheAsync is the final one.
                if (context.HttpContext.Request.Headers.GetClientType() != ApiClient.Swagger)
                    await TryAddResultToCacheAsync(context);
            }                
        }

        private async Task TrySetResultFromCacheAsync(ActionExecutingContext context)
        {
            var cachingService = context.HttpContext.RequestServices.GetRequiredService<ICachingService>();

            // Arguments named "factory" are left out of the hash, so requests that differ only in
            // that argument share one cache entry.
            var argumentsJson = JsonConvert.SerializeObject(context.ActionArguments.Where(x => x.Key != "factory"));

            string requestKey = HashExtensions.Sha256(argumentsJson);
            // Prefixing the display name keeps equal argument hashes of different actions in
            // separate entries.
            string compositeKey = context.ActionDescriptor.DisplayName + "/" + requestKey;
            var cached = await cachingService.TryGetResultAsync<ObjectResult>(compositeKey);

            // A failed read as ObjectResult falls back to a read as IActionResult; the hash is
            // recorded for storing only if both reads fail.
            if (cached.HasError)
            {
                var resultCache = await cachingService.TryGetResultAsync<IActionResult>(compositeKey);
                if(!resultCache.HasError)
                    context.Result = resultCache.Value;
                else
                    context.HttpContext.Items.Add(RequestCachingKey, requestKey);
            }   
            else
            {
                // A successful read whose value is null is treated as a miss, and the hash is
                // recorded.
                if (!cached.HasError && cached.Value is { } value)
                    context.Result = value;
                else
                    context.HttpContext.Items.Add(RequestCachingKey, requestKey);
            }
        }

        private async Task TryAddResultToCacheAsync(ResultExecutingContext context)
        {
            // Only ObjectResult values are stored; other result types pass through uncached.
            if (context.Result is not ObjectResult)
                return;
              
            int statusCode = context.HttpContext.Response.StatusCode;
            // Only status codes 200 through 299 are cached, so error responses are recomputed on
            // the next request.
            if (statusCode >= StatusCodes.Status200OK && statusCode < StatusCodes.Status300MultipleChoices)
            {
                // The key is absent on a cache hit and on Swagger requests, so neither path writes
                // an entry again.
                context.HttpContext.Items.TryGetValue(RequestCachingKey, out var keyValue);

                if (keyValue is string key)
                {
                    string compositeKey = context.ActionDescriptor.DisplayName + "/" + key;
                    var cachingService = context.HttpContext.RequestServices.GetRequiredService<ICachingService>();

                    await cachingService.SetResultAsync(compositeKey, context.Result, ExpirationSeconds);
                }
            }
        }
    }
}
