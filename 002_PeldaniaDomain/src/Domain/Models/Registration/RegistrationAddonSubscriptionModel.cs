/*
 * Links an add-on to a product, with an optional schedule id and an optional payment count.
 */
namespace PeldaNia.Domain.Models.Registration
{
    public class RegistrationAddonSubscriptionModel
    {
        public int AddonId { get; set; }
        public int ProductId { get; set; }
        public int? ScheduleId { get; set; }
        public int? NumPayments { get; set; }
    }
}
