/*
 * Pairs an id with the name of what a promo applies to.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoApplyModel
    {
        public int Id { get; set; }
        public string ApplyToName { get; set; }
    }
}
