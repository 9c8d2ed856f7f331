/*
 * Flat race row: id, name and the referral points it carries.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Race;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralRaceModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ReferralPoints { get; set; }
    }
}
