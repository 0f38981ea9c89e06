/*
 * Builds a new OperationContext snapshot from an HttpContext, combining claims-based user data
 * with header-based client and device data. It also derives the web host from the Origin header,
 * falling back to the Referer. Every property is read through context?., so a null HttpContext
 * still yields a context filled with empty or default values.
 */
using Microsoft.AspNetCore.Http;
using Round.Lib.ComponentModel;
using Round.Lib.ComponentModel.Context;
using Round.Lib.ComponentModel.Enums;
using Round.Lib.Identifier;
using Round.Lib.Identifier.Abstractions;
using Round.Lib.Localization;
using System;


namespace Round.Lib.Web.Extensions
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// OrganizationCode and ClientId both come from GetClientId, so either app id gives "round"
        /// for both. When the context exists, blank device headers come back null, and the ?? then
        /// supplies the typed empty id or an empty string.
        /// </summary>
        public static OperationContext GetOperationContext(this HttpContext context)
        {
            // Language falls back to CultureUtils.DefaultCulture.Name when x-language is missing
            // or no culture results. Area is Admin only for paths whose first segments are
            // /api/admin in any casing: /API/Admin/users matches, but /api/administrator does not.
            // Client uses the older GetApiClient, so it can be WebApp or AndroidApp while
            // ClientType is Undefinded.
            return new()
            {
                OrganizationId = context?.User.GetOrganizationId(),
                OrganizationCode = context?.Request.Headers.GetClientId(),
                OrganizationName = null,
                OrganizationFullName = null,
                DeviceId = context?.Request.Headers.GetDeviceId() ?? IdBase<DeviceId, string>.Empty,
                DeviceType = context?.Request.Headers.GetDeviceType() ?? string.Empty,
                DeviceModel = context?.Request.Headers.GetDeviceModel() ?? string.Empty,
                DeviceManufacturer = context?.Request.Headers.GetDeviceManufacturer() ?? string.Empty,
                DeviceScreen = context?.Request.Headers.GetDeviceScreen() ?? string.Empty,
                ClientId = context?.Request.Headers.GetClientId() ?? string.Empty,
                ClientType = context?.Request.Headers.GetClientType() ?? ApiClient.Undefinded,
                ClientName = context?.Request.Headers.GetClientName() ?? string.Empty,
                ClientVersion = context?.Request.Headers.GetClientVersion() ?? new(),
                UserId = context?.User.GetUserIdString() ?? IdBase<UserId, Guid>.Empty,
                UserName = context?.User.Identity?.Name,
                UserRoles = context?.User.GetRoles() ?? [], 
                UserAuthenticated = context?.User.Identity?.IsAuthenticated ?? default,
                IsSysAdmin = context?.User.IsSysAdmin() ?? default,
                IsAdmin = context?.User.IsAdmin() ?? default,
                SessionId = context?.Request.Headers.GetSessionId() ?? IdBase<SessionId, Guid>.Empty,
                Origin = context?.Request.Headers.GetOrigin(),
                Referer = context?.Request.Headers.GetReferer(),
                OS = context?.Request.Headers.GetOperatingSystem() ?? new(),
                CPU = context?.Request.Headers.GetCPU() ?? new(),
                RemoteIpAddress = context?.Connection.RemoteIpAddress?.ToString() ?? string.Empty,
                Language = context?.Request.Headers.GetLanguage()?.Name ?? CultureUtils.DefaultCulture.Name,
                CountryCode = context?.Request.Headers.GetCountryCode(),
                RequestMode = context?.Request.Headers.GetRequestMode() ?? RequestMode.Undefinded,
                Area = context?.Request.Path.StartsWithSegments("/api/admin", StringComparison.InvariantCultureIgnoreCase) is true ? ApiArea.Admin : ApiArea.Public,
                Client = context?.Request.Headers.GetApiClient() ?? ApiClient.Undefinded,
                UserRole = context?.User.GetRole(),
                RoleGroup = context?.User.GetRoleGroup() ?? RoleGroup.Unset,
                HasSystemRole = context?.User.HasSystemRole() ?? false
            };
        }

        public static string GetWebHost(this HttpContext context)
        {
            // The Origin host wins; the Referer host is used only when Origin is missing or not
            // absolute, and the result is null when both fail.
            return context?.Request.Headers.GetOrigin()?.Host
                ?? context?.Request.Headers.GetReferer()?.Host;
        }

        public static string GetWebHost(this IOperationContext context)
        {
            // Applies the same Origin-then-Referer fallback to an already built context, matching
            // the HttpContext overload for a context produced by GetOperationContext.
            return context?.Origin?.Host
                ?? context?.Referer?.Host;
        }
    }
}
