/*
 * Referral programme settings: an on/off switch, a code prefix, display texts, links, a kiosk flag
 * and banner image data, each under a camelCase JSON name. It also offers the uid, owner id and
 * bucket kind accessors of a file bucket, with Referral as the fixed kind.
 */
using PeldaNia.Domain.Models.FileStorage;
using System;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralsConfigModel
    {
        /// <summary>
        /// Compile-time constant that can be read without an instance; nothing in this class
        /// assigns it to BannerImageFid.
        /// </summary>
        public const string DefaultProfileImageFid = "banner-default";

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("enableReferrals")]
        public bool EnableReferrals { get; set; }

        [JsonPropertyName("referralPrefix")]
        public string ReferralPrefix { get; set; }

        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("imageUri")]
        public Uri ImageUri { get; set; }

        [JsonPropertyName("moreInfoUri")]
        public Uri MoreInfoUri { get; set; }

        [JsonPropertyName("isKiosk")]
        public bool IsKiosk { get; set; }

        [JsonPropertyName("bannerImageUri")]
        public Uri BannerImageUri { get; set; }

        [JsonPropertyName("bannerImageFid")]
        public string BannerImageFid { get; set; }

        [JsonPropertyName("bannerThumbnailUri")]
        public Uri BannerThumbnailUri { get; set; }

        [JsonPropertyName("fileBucketUid")]
        public Guid? FileBucketUid { get; set; }

        [JsonPropertyName("bannerImageFileName")]
        public string BannerImageFileName { get; set; }


        /// <summary>
        /// The owner id is this config's own Id, and the returned uid may be null.
        /// </summary>
        public Guid? GetUid() => FileBucketUid;
        public int GetOwnerId() => Id;
        public FileBucketKind GetBucketKind() => FileBucketKind.Referral;
    }
}
