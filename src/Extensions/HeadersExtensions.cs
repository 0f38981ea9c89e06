/*
 * Reads request metadata from custom and standard HTTP headers: API key, session, client identity
 * and version, device details, OS, CPU, language, country, origin and referer. Most readers go
 * through GetAsString, which turns a missing header into an empty string, or GetAsVersion, which
 * turns it into version 0.0. The device readers also trim the value and pass it through
 * NullIfEmpty. The enum and numeric readers fall back to Undefinded or null when the header is
 * missing or does not parse.
 */
using Microsoft.AspNetCore.Http;
using Round.Lib.ComponentModel.Context;
using Round.Lib.Core.Extensions;
using Round.Lib.Localization;
using System;
using System.Globalization;

namespace Round.Lib.Web.Extensions
{
    public static class HeadersExtensions
    {
        public static string GetApiKey(this IHeaderDictionary headers)
        {
            return headers.GetAsString("API-Key");
        }

        public static Identifier.SessionId GetSessionId(this IHeaderDictionary headers)
        {
            // The string converts implicitly to SessionId; a missing header sends an empty string
            // into that conversion.
            return headers.GetAsString("x-session-id");
        }

        public static OS GetOperatingSystem(this IHeaderDictionary headers)
        {
            return new OS()
            {
                Name = headers.GetAsString("x-os-name"),
                Version = headers.GetAsVersion("x-os-version")
            };
        }

        public static CPU GetCPU(this IHeaderDictionary headers)
        {
            return new CPU()
            {
                Architecture = headers.GetAsString("x-cpu-architecture")
            };
        }

        public static string GetClientId(this IHeaderDictionary headers)
        {
            var clientId = headers.GetAsString("x-client-id");
            // Both app ids collapse to the single code "round"; any other value, including an
            // empty string for a missing header, is returned unchanged.
            if (clientId is "round-android-app" or "round-web-app")
                return "round";
            return clientId;
        }

        public static ApiClient GetClientType(this IHeaderDictionary headers)
        {
            // A missing header gives Undefinded; a present header, even an empty one, is mapped by
            // ApiClientUtils.
            if (!headers.TryGetValue("x-client-type", out var headerValue))
                return ApiClient.Undefinded;
            return ApiClientUtils.GetClientType(headerValue.ToString());
        }

        public static RequestMode GetRequestMode(this IHeaderDictionary headers)
        {
            // This Enum.TryParse overload is case-sensitive and accepts numeric strings, so "1"
            // maps to the member with that value.
            if (headers.TryGetValue("x-request-mode", out var headerValue) && Enum.TryParse<RequestMode>(headerValue, out var requestMode))
                return requestMode;

            return RequestMode.Undefinded;
        }

        public static string GetClientName(this IHeaderDictionary headers)
        {
            return headers.GetAsString("x-client-name");
        }

        public static Version GetClientVersion(this IHeaderDictionary headers)
        {
            return headers.GetAsVersion("x-client-version");
        }

        public static string GetDeviceId(this IHeaderDictionary headers)
        {
            // GetAsString returns an empty string rather than null for a missing header, so Trim
            // always has a value; the trimmed text then goes through NullIfEmpty, so
            // whitespace-only headers behave like empty ones.
            return headers.GetAsString("x-device-id").Trim().NullIfEmpty();
        }

        public static string GetDeviceType(this IHeaderDictionary headers)
        {
            return headers.GetAsString("x-device-type").Trim().NullIfEmpty();
        }

        public static string GetDeviceModel(this IHeaderDictionary headers)
        {
            return headers.GetAsString("x-device-model").Trim().NullIfEmpty();
        }

        public static string GetDeviceManufacturer(this IHeaderDictionary headers)
        {
            return headers.GetAsString("x-device-manufacturer").Trim().NullIfEmpty();
        }

        public static string GetDeviceScreen(this IHeaderDictionary headers)
        {
            return headers.GetAsString("x-device-screen").Trim().NullIfEmpty();
        }

        public static CultureInfo GetLanguage(this IHeaderDictionary headers)
        {
            if (!headers.TryGetValue("x-language", out var headerValue))
                return null;

            // Any value that is present, even an unknown code, is handed to CultureUtils, which
            // decides the result.
            return CultureUtils.CreateCultureOrDefault(headerValue.ToString());
        }

        public static string GetCountryCode(this IHeaderDictionary headers)
        {            
            if (!headers.TryGetValue("x-cc", out var headerValue))
                return null;
            // Returned as sent, with no validation or change of case.
            return headerValue.ToString();
        }

        public static Uri GetOrigin(this IHeaderDictionary headers)
        {
            // Only absolute URIs are accepted; a relative or malformed value, or the empty string
            // from a missing header, gives null.
            return Uri.TryCreate(headers.GetAsString("Origin"), UriKind.Absolute, out var result) ? result : null;
        }

        public static Uri GetReferer(this IHeaderDictionary headers)
        {
            return Uri.TryCreate(headers.GetAsString("Referer"), UriKind.Absolute, out var result) ? result : null;
        }

        public static string GetAsString(this IHeaderDictionary headers, string headerName)
        {
            if (!headers.TryGetValue(headerName, out var headerValue))
                return string.Empty;
            // For a header sent more than once, StringValues.ToString joins the values with
            // commas, so two x-client-id lines "a" and "b" give "a,b".
            return headerValue.ToString();
        }

        public static Version GetAsVersion(this IHeaderDictionary headers, string headerName)
        {
            if (!headers.TryGetValue(headerName, out var headerValue))
                return new Version();
            if (Version.TryParse(headerValue, out var result))
                return result;

            // Fallback order: a full version parse, then a bare integer as the major version, then
            // 0.0. For example, "3" fails Version.TryParse, which needs at least two parts, and
            // becomes 3.0. "2.1.5" parses directly, and "beta" becomes 0.0.
            if (int.TryParse(headerValue, out var intResult))
            {
                return new Version(intResult, 0);
            }

            return new Version();
        }

        public static long? GetOID(this IHeaderDictionary headers)
        {
            if (!headers.TryGetValue("x-oid", out var headerValue))
                return null;

            // A non-numeric x-oid value gives null, just as a missing header does.
            if (!long.TryParse(headerValue, out var id))
                return null;

            return id;
        }

        [Obsolete("Use GetClientType")]
        public static ApiClient GetApiClient(this IHeaderDictionary headers)
        {
            if (!headers.TryGetValue("x-client-type", out var clientType))
            {
                // Only when x-client-type is absent does this map the two known x-client-id values
                // to WebApp or AndroidApp; GetClientType returns Undefinded in that case.
                if (!headers.TryGetValue("x-client-id", out var headerValue))
                    return ApiClient.Undefinded;

                return headerValue.ToString() switch
                {
                    "round-web-app" => ApiClient.WebApp,
                    "round-android-app" => ApiClient.AndroidApp,
                    _ => ApiClient.Undefinded,
                };
            }

            return ApiClientUtils.GetClientType(clientType.ToString());
        }
    }
}
