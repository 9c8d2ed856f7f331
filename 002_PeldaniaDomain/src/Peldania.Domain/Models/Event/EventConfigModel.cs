/*
 * Extends the editable event configuration with nested feature settings for referrals, teams,
 * donations, MailChimp, add-ons, questions and GoFundraise. Each section is created empty, so a
 * freshly constructed instance has no null section.
 */
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.FileStorage;
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.MailChimp;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Teams;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Event
{
    public class EventConfigModel : EventConfigEditModel
    {
        /// <summary>
        /// Fixed Fid values; the inherited BannerImageFid and LogoImageFid properties default to
        /// null, not to these.
        /// </summary>
        public const string DefaultBannerImageFid = "banner-default";
        public const string DefaultLogoImageFid = "logo-default";

        #region json
        /// <summary>
        /// Hides the inherited DisplayOrder: assignments through an EventConfigEditModel reference
        /// reach the base property, not this one, and only this one has the displayOrder JSON name.
        /// </summary>
        [JsonPropertyName("displayOrder")]
        public int DisplayOrder { get; set; }

        [JsonPropertyName("referralsConfig")]
        public ReferralsConfigModel ReferralsConfig { get; set; } = new ReferralsConfigModel();

        [JsonPropertyName("teamsConfig")]
        public TeamsConfigModel TeamsConfig { get; set; } = new TeamsConfigModel();

        [JsonPropertyName("donationsConfig")]
        public DonationsConfigModel DonationsConfig { get; set; } = new DonationsConfigModel();

        [JsonPropertyName("mailChimpConfig")]
        public MailChimpConfigModel MailChimpConfig { get; set; } = new MailChimpConfigModel();

        [JsonPropertyName("addonsConfig")]
        public Addons.AddonsConfigModel AddonsConfig { get; set; } = new Addons.AddonsConfigModel();

        [JsonPropertyName("questionsConfig")]
        public Addons.QuestionsConfigModel QuestionsConfig { get; set; } = new Addons.QuestionsConfigModel();

        [JsonPropertyName("goFundraiseConfig")]
        public GoFundraiseConfigModel GoFundraiseConfig { get; set; } = new GoFundraiseConfigModel();
        #endregion
    }
}
