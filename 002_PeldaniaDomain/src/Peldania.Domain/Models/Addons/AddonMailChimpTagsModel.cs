/*
 * Holds one tag-mapping record that pairs a credential, a list id and a tag name with the product,
 * event and event-day ids it applies to, plus disable and delete flags.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Order;
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonMailChimpTagsModel
    {
        public int Id { get; set; }
        public DateTime? TimestampUtc { get; set; }
        public string UpdatedBy { get; set; }
        public string ApiKey { get; set; }
        public string ListId { get; set; }
        public string TagName { get; set; }
        public int StoreProductId { get; set; }
        /// <summary>
        /// EventId is nullable but EventDayId is not, so a record can lack an event yet always has
        /// an event-day id, which is 0 when unset.
        /// </summary>
        public int? EventId { get; set; }
        public int EventDayId { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsDeleted { get; set; }
    }
}
