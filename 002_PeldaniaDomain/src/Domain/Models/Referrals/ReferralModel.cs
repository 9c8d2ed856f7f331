using PeldaNia.Domain.Models.EventRaceRacers;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.ViewModels;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralModel : ReferralEditModel
    {
    }
}
