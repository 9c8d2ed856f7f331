/*
 * Holds the Stripe public key, bound from the AppSettings configuration section.
 */
namespace PeldaNia.Client.Models.Configuration
{
    public class AppSettings
    {
        public string StripePublicKey { get; set; }
    }
}
