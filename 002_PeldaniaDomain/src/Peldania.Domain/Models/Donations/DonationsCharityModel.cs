/*
 * Describes a charity offered for donations within an event and event day, with display text,
 * links, an optional fundraising goal and the donations it has received. Like AddonModel, it
 * implements IFileBucket through three methods. GetUid returns the nullable bucket uid, GetOwnerId
 * returns the charity Id, and GetBucketKind returns Charity, so code working through the interface
 * can identify this charity's stored files.
 */
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Donations
{
    public class DonationsCharityModel : IFileBucket
    {
        public const string DefaultLogoImageFid = "logo-default";

        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }

        [JsonPropertyName("charityName")]
        public string CharityName { get; set; }

        [JsonPropertyName("charityMission")]
        public string CharityMission { get; set; }

        /// <summary>
        /// CharityLogo and LogoUri are separate Uri properties, and this class does not keep them
        /// in step.
        /// </summary>
        [JsonPropertyName("charityWebsite")]
        public Uri CharityWebsite { get; set; }

        [JsonPropertyName("charityLogo")]
        public Uri CharityLogo { get; set; }

        /// <summary>
        /// Null leaves no goal set, and ShowRaisedTotal is an independent flag that does not depend
        /// on whether a goal exists.
        /// </summary>
        [JsonPropertyName("fundraisingGoal")]
        public decimal? FundraisingGoal { get; set; }

        [JsonPropertyName("showRaisedTotal")]
        public bool ShowRaisedTotal { get; set; }

        [JsonPropertyName("eventId")]
        public int EventId { get; set; }

        [JsonPropertyName("eventDayId")]
        public int EventDayId { get; set; }

        /// <summary>
        /// The JSON key is spelled isDiabled, so any client sending or reading this flag must use
        /// that exact key.
        /// </summary>
        [JsonPropertyName("isDiabled")]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Starts empty, so the charity can be serialized or iterated without a null check when no
        /// donations are loaded.
        /// </summary>
        [JsonPropertyName("donations")]
        public List<DonationsModel> Donations { get; set; } = new List<DonationsModel>();


        [JsonPropertyName("fileBucketUid")]
        public Guid? FileBucketUid { get; set; }

        /// <summary>
        /// Logo URI
        /// </summary>
        [JsonPropertyName("logoUri")]
        public Uri LogoUri { get; set; }

        /// <summary>
        /// Logo thumbnail URI
        /// </summary>
        [JsonPropertyName("logoThumbnailUri")]
        public Uri LogoThumbnailUri { get; set; }

        /// <summary>
        /// FID of the logo image
        /// </summary>
        [JsonPropertyName("logoFid")]
        public string LogoFid { get; set; }

        /// <summary>
        /// Logo file name as uploaded
        /// </summary>
        [JsonPropertyName("logoFileName")]
        public string LogoFileName { get; set; }

        public Guid? GetUid()
        {
            return this.FileBucketUid;
        }

        /// <summary>
        /// Reports Id as the owner, so an unsaved charity reports 0.
        /// </summary>
        public int GetOwnerId()
        {
            return this.Id;
        }

        public FileBucketKind GetBucketKind()
        {
            return FileBucketKind.Charity;
        }
    }
}
