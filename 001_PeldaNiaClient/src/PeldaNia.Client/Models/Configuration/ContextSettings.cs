/*
 * Holds the registration cache expiration in days, bound from the ContextSettings section.
 */
namespace PeldaNia.Client.Models.Configuration
{
    public class ContextSettings
    {
        public int RegistrationCacheExpirationInDays { get; set; }
    }
}
