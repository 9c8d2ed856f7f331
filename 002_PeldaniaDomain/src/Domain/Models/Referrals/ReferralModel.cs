/*
 * Referral type that adds nothing to ReferralEditModel beyond its own name.
 */
using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.Order;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralModel : ReferralEditModel
    {
    }
}
