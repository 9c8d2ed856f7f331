/*
 * Reads a signed-in person's first name and email from identity claims, trying each listed claim
 * type in order and taking the first value found.
 */
using System.Security.Claims;
using System.Security.Principal;

namespace PeldaNia.Client.Extensions
{
    public static class ClaimsExtensions
    {
        public static string GetFirstName(this IIdentity identity) => FindClaim(identity, "given_name", ClaimTypes.GivenName) ?? identity?.Name;

        public static string GetEmail(this IIdentity identity) => FindClaim(identity, "email", ClaimTypes.Email);

        /// <summary>
        /// Yields null when the identity is not a ClaimsIdentity or none of the types is present;
        /// GetFirstName then falls back to the identity's Name.
        /// </summary>
        private static string FindClaim(IIdentity identity, params string[] types) =>
            types.Select(type => (identity as ClaimsIdentity)?.FindFirst(type)?.Value).FirstOrDefault(value => value != null);
    }
}
