/*
 * Describes a sellable add-on as JSON data, extending the shared add-on fields with price, event
 * links, product, category and subscription products. It implements IFileBucket through three
 * small methods. GetUid returns the nullable bucket uid, GetOwnerId returns the add-on Id, and
 * GetBucketKind returns StoreProduct, so code working through the interface can place this
 * add-on's files without knowing its concrete type.
 */
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Product;
using PeldaNia.Domain.Models.Subscription;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Addons
{
    public class AddonModel : BaseAddonModel, IFileBucket
    {
        public const string DefaultProfileImageFid = "profile-default";
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("price")]
        public decimal Price { get; set; }
        [JsonPropertyName("event")]
        public EventModel Event { get; set; } = new EventModel();
        [JsonPropertyName("eventDay")]
        public EventDayModel EventDay { get; set; } = new EventDayModel();
        [JsonPropertyName("isUnavailable")]
        public bool IsUnavailable { get; set; }
        [JsonPropertyName("eventDayId")]
        public int EventDayId { get; set; }
        [JsonPropertyName("eventProductId")]
        public int EventProductId { get; set; }
        [JsonPropertyName("product")]
        public ProductModel Product { get; set; }
        [JsonPropertyName("category")]
        public ProductCategoryModel Category { get; set; }
        [JsonPropertyName("subscriptionProducts")]
        public List<SubscriptionProductModel> SubscriptionProducts { get; set; } = new List<SubscriptionProductModel>();


        [JsonPropertyName("fileBucketUid")]
        public Guid? FileBucketUid { get; set; }

        /// <summary>
        /// File name of profile when uploaded
        /// </summary>
        [JsonPropertyName("profileImageFileName")]
        public string ProfileImageFileName { get; set; }

        public Guid? GetUid()
        {
            return this.FileBucketUid;
        }

        /// <summary>
        /// Reports Id as the owner, so an add-on that has not been saved yet reports 0.
        /// </summary>
        public int GetOwnerId()
        {
            return this.Id;
        }

        public FileBucketKind GetBucketKind()
        {
            return FileBucketKind.StoreProduct;
        }
    }
}
