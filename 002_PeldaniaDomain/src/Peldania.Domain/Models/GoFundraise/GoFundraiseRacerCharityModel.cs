using PeldaNia.Domain.Models.EventRaceRacers;

namespace PeldaNia.Domain.Models.GoFundraise
{
    /// <summary>
    /// Links a racer entry on one event day to a GoFundraise beneficiary and user page. EventId and
    /// EventDayId are PeldaNia ids, not GoFundraise ids.
    /// </summary>
    public class GoFundraiseRacerCharityModel
    {
        public int Id { get; set; }
        public EventRaceRacersModel? RaceRacer { get; set; }
        /// <summary>
        /// GoFundRaise Beneficiary Id
        /// </summary>
        public decimal? BeneficiaryId { get; set; }
        public string? BeneficiaryName { get; set; }
        /// <summary>
        /// PeldaNia event Id
        /// </summary>
        public int EventId { get; set; }
        /// <summary>
        /// PeldaNia eventday Id
        /// </summary>
        public int EventDayId { get; set; }
        /// <summary>
        /// GoFundraise User Id
        /// </summary>
        public int? GoFundraiseUserId { get; set; }
        public string? GoFundraiseUserUrl { get; set; }
    }
}
