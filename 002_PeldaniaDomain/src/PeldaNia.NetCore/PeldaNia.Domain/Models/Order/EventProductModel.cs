/*
 * Pairs an event with a product so that both can be passed around as one value.
 */
using PeldaNia.Domain.Models.Event;

namespace PeldaNia.Domain.Models.Order
{
    public class EventProductModel
    {
        public EventModel Event { get; set; }
        public ProductModel Product { get; set; }
    }
}
