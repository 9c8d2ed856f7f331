/*
 * Links a promo code to a race with an enabled flag. Both references start as new objects, so they
 * are not null by default.
 */
using PeldaNia.Domain.Models.Race;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Admin;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.User;

namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoRacesModel
    {
        public bool IsEnabled { get; set; }
        public PromoCodeModel Promo { get; set; } = new PromoCodeModel();
        public RaceModel Race { get; set; } = new RaceModel();
    }
}
