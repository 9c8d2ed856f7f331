/*
 * Pairs an event with the races offered for referrals; both start non-null, and the race list
 * starts empty.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Race;
using System.Collections.Generic;

namespace PeldaNia.Domain.Models.Referrals
{
    public class ReferralEventModel
    {
        public EventModel ReferralEvent { get; set; } = new EventModel();
        public List<RaceModel> ReferralRaces { get; set; } = new List<RaceModel>() { };
    }
}
