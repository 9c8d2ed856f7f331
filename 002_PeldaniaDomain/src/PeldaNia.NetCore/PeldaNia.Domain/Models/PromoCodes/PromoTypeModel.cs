/*
 * Pairs a promo type id with its type name.
 */
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoTypeModel
    {
        public int Id { get; set; }
        public string PromoType { get; set; }
    }
}
