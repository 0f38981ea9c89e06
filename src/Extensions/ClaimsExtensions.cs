/*
 * Reads user identity, organization, roles and admin flags from the claims of a ClaimsPrincipal. A
 * missing or unparseable claim returns an empty, null, false or Unset value instead of throwing.
 */
using Round.Lib.ComponentModel.Enums;
using System;
using System.Linq;
using System.Security.Claims;

namespace Round.Lib.Web.Extensions
{
    public static class ClaimsExtensions
    {
        [Obsolete("Use GetUserGuid or GetUserIdString")]
        public static Guid GetUserId(this ClaimsPrincipal user)
        {
            // A missing or non-GUID NameIdentifier claim yields Guid.Empty; the result is
            // identical to GetUserGuid.
            return Guid.TryParse(user.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var userId) ? userId : Guid.Empty;
        }

        public static Guid GetUserGuid(this ClaimsPrincipal user)
        {
            return Guid.TryParse(user.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var userId) ? userId : Guid.Empty;
        }

        public static string GetUserIdString(this ClaimsPrincipal user)
        {
            // Guid.Empty maps to null, so callers get either a real GUID string or null.
            return user.GetUserGuid() is var userGuid && userGuid != Guid.Empty ? userGuid.ToString() : null;
        }

        public static string GetRole(this ClaimsPrincipal user)
        {
            // Returns the first roleName claim in claim order, or null when there is none.
            return user.GetRoles().FirstOrDefault();
        }

        public static string[] GetRoles(this ClaimsPrincipal user)
        {
            return user.FindAll("roleName")
                .Select(claim => claim.Value)
                .ToArray();
        }

        public static RoleGroup GetRoleGroup(this ClaimsPrincipal user)
        {
            // A missing or unrecognised roleGroup claim yields Unset; Enum.TryParse also accepts
            // numeric strings, so "2" maps to whatever member has that value.
            if(!Enum.TryParse<RoleGroup>(user.FindFirst("roleGroup")?.Value, out var value))
                return RoleGroup.Unset;
            return value;

        }

        [Obsolete("Use IsSysAdmin")]
        public static bool HasSystemRole(this ClaimsPrincipal user)
        {
            var value = user.FindFirst("sys")?.Value;
            // True if either the sys or the hasSystemRole claim parses as true, with sys checked
            // first.
            if (value != null && bool.TryParse(value, out var sys) && sys)
                return sys;
            return bool.TryParse(user.FindFirst("hasSystemRole")?.Value, out bool result) && result;
        }

        public static bool IsSysAdmin(this ClaimsPrincipal user) 
        {
            var value = user.FindFirst("hasSystemRole")?.Value;
            // Gives the same result as HasSystemRole with the claims read in the opposite order.
            // bool.TryParse accepts "true" in any casing, while a value such as "1" fails and
            // counts as false.
            if(value != null && bool.TryParse(value, out bool hasSystemRole) && hasSystemRole)
                return hasSystemRole;

            value = user.FindFirst("sys")?.Value;
            return (value != null && bool.TryParse(value, out bool sys)) && sys;
        }

        public static bool IsAdmin(this ClaimsPrincipal user)
        {
            var value = user.FindFirst("isAdmin")?.Value;
            // True when either the isAdmin or the adm claim parses as true, with isAdmin checked
            // first.
            if (value != null && bool.TryParse(value, out bool isAdmin) && isAdmin)
                return isAdmin;

            value = user.FindFirst("adm")?.Value;
            return (value != null && bool.TryParse(value, out bool adm)) && adm;
        }

        public static long? GetOrganizationId(this ClaimsPrincipal user) 
        {
            // A missing or non-numeric org claim gives null rather than zero.
            if (long.TryParse(user.FindFirst("org")?.Value, out var id))
                return id;
            return null;
        }
    }
}
