/*
 * Links a promo code to a store add-on with an enabled flag. Both references start as new objects.
 */
using PeldaNia.Domain.Models.Addons;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoStoreProductsModel
    {
        public bool IsEnabled { get; set; }
        public PromoCodeModel Promo { get; set; } = new PromoCodeModel();
        public AddonModel StoreProduct { get; set; } = new AddonModel();
    }
}
