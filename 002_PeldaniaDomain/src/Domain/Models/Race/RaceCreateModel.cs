/*
 * Race shape for creation, adding nothing to BaseRaceModel.
 */
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.Race
{
    public class RaceCreateModel : BaseRaceModel
    {
    }
}
