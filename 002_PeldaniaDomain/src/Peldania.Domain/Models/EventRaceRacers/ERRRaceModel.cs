/*
 * Adds to a race its event, created empty so it starts non-null.
 */
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Models.User;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class ERRRaceModel : RaceModel
    {
        public ERREventModel Event { get; set; } = new ERREventModel();
    }
}
