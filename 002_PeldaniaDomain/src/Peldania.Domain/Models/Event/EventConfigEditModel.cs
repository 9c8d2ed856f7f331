/*
 * Holds the editable configuration of one event: web links, banner and logo images, email sender
 * details, registration window text, fee values and layout options. Most properties are mapped to
 * JSON names by JsonPropertyName. Uploaded image files arrive through the IFormFile properties,
 * while the Fid, file name and image or thumbnail Uri properties describe stored images. The class
 * also acts as a file bucket. Its three IFileBucket methods report FileBucketUid as the bucket
 * identity, Id as the owner and EventConfig as the kind, so file storage code can treat the config
 * itself as the container for its images.
 */
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Models.Transaction;
using Microsoft.AspNetCore.Http;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Event
{
    public class EventConfigEditModel : IFileBucket
    {
        #region json

        /// <summary>
        /// Also returned by GetOwnerId, so it identifies the owner of this config's file bucket.
        /// </summary>
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("websiteUri")]
        public Uri? WebsiteUri { get; set; }

        [JsonPropertyName("bannerUri")]
        public Uri? BannerUri { get; set; }

        [JsonPropertyName("bannerAltTag")]
        public string? BannerAltTag { get; set; }

        [JsonPropertyName("logoUri")]
        public Uri? LogoUri { get; set; }

        [JsonPropertyName("logoAltTag")]
        public string? LogoAltTag { get; set; }

        [JsonPropertyName("feeUiLabel")]
        public string? FeeUiLabel { get; set; }

        /// <summary>
        /// RequiredAttribute fails validation for null, empty or whitespace-only text and reports
        /// the given message; no other property in this class is validated by attributes.
        /// </summary>
        [Required(ErrorMessage = "Transaction text is required.")]
        [JsonPropertyName("transactionDescription")]
        public string? TransactionDescription { get; set; }

        [JsonPropertyName("notifyFromEmail")]
        public string? NotifyFromEmail { get; set; }

        [JsonPropertyName("notifyReplyToEmail")]
        public string? NotifyReplyToEmail { get; set; }

        [JsonPropertyName("notifyDisplayName")]
        public string? NotifyDisplayName { get; set; }

        [JsonPropertyName("supportEmail")]
        public string? SupportEmail { get; set; }

        [JsonPropertyName("supportUri")]
        public Uri? SupportUri { get; set; }

        [JsonPropertyName("gtmCode")]
        public string? GtmCode { get; set; }

        [JsonPropertyName("hideEmergencyContactInfo")]
        public bool HideEmergencyContactInfo { get; set; }

        [JsonPropertyName("raceSelectText")]
        public string? RaceSelectText { get; set; }

        [JsonPropertyName("regOpenDateUtc")]
        public DateTime? RegOpenDateUtc { get; set; }

        [JsonPropertyName("regCloseDateUtc")]
        public DateTime? RegCloseDateUtc { get; set; }

        [JsonPropertyName("regOpenText")]
        public string? RegOpenText { get; set; }

        [JsonPropertyName("regClosedText")]
        public string? RegClosedText { get; set; }

        [JsonPropertyName("isRedirect")]
        public bool IsRedirect { get; set; }

        [JsonPropertyName("redirectUri")]
        public Uri? RedirectUri { get; set; }

        /// <summary>
        /// Starts null, so GetUid reports no bucket until a value is assigned or deserialized.
        /// </summary>
        [JsonPropertyName("fileBucketUid")]
        public Guid? FileBucketUid { get; set; } = null;

        [JsonPropertyName("bannerImageFid")]
        public string? BannerImageFid { get; set; } = default;

        [JsonPropertyName("logoImageFid")]
        public string? LogoImageFid { get; set; } = default;

        [JsonPropertyName("bannerImageFileName")]
        public string? BannerImageFileName { get; set; } = default;

        [JsonPropertyName("logoImageFileName")]
        public string? LogoImageFileName { get; set; } = default;

        [JsonPropertyName("bannerImageUri")]
        public Uri? BannerImageUri { get; set; }

        [JsonPropertyName("bannerThumbnailUri")]
        public Uri? BannerThumbnailUri { get; set; }

        [JsonPropertyName("logoImageUri")]
        public Uri? LogoImageUri { get; set; }

        [JsonPropertyName("logoThumbnailUri")]
        public Uri? LogoThumbnailUri { get; set; }

        #endregion

        /// <summary>
        /// Carries an uploaded banner image as an ASP.NET Core IFormFile taken from the request;
        /// unlike the properties in the json region, it has no JSON name.
        /// </summary>
        public IFormFile? BannerImageFile { get; set; }
        public IFormFile? LogoImageFile { get; set; }

        /* Race runner CSV import */
        public bool EnableRunnerCsvImport { get; set; }
        /// <summary>
        /// A bucket id separate from FileBucketUid; GetUid never returns it.
        /// </summary>
        public Guid? ImportRunnersFileBucketUid { get; set; }
        public int? ImportRunnersSchemaId { get; set; }

        #region Properties Independent of AdminEventConfigModel

        [JsonPropertyName("enableRaceCategories")]
        public bool EnableRaceCategories { get; set; }

        /// <summary>
        /// Has no JSON name here; EventConfigModel declares its own DisplayOrder with one, which
        /// hides this property for code that holds that derived type.
        /// </summary>
        public int DisplayOrder { get; set; }

        // Hide event day pricing details on registration page
        [JsonPropertyName("hidePricing")]
        public bool HidePricing { get; set; }

        #endregion

        [JsonPropertyName("participantDetailsSlot")]
        public ParticipantInfoLocation ParticipantDetailsSlot { get; set; }

        [JsonPropertyName("participantAddressSlot")]
        public ParticipantInfoLocation ParticipantAddressSlot { get; set; }

        [JsonPropertyName("feeFlatPerRaceChange")]
        public decimal FeeFlatPerRaceChange { get; set; }

        /// <summary>
        /// This fee and the flat per-transaction fee below carry no JSON name, unlike
        /// FeeFlatPerRaceChange.
        /// </summary>
        public decimal FeePercentPerRacer { get; set; }

        public decimal FeeFlatPerTransaction { get; set; }

        public string? ConfirmationEmailHeader { get; set; }
        public string? ConfirmationEmailFooter { get; set; }

        /// <summary>
        /// Part of IFileBucket; returns the current FileBucketUid, which may be null.
        /// </summary>
        public Guid? GetUid()
        {
            return this.FileBucketUid;
        }

        public int GetOwnerId()
        {
            return this.Id;
        }

        /// <summary>
        /// Always EventConfig for this class, whatever the property values.
        /// </summary>
        public FileBucketKind GetBucketKind()
        {
            return FileBucketKind.EventConfig;
        }
    }
}
