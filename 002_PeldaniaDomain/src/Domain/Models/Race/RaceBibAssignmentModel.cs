/*
 * Bib range and counters for assigning runner numbers to a race, with its event and race attached.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Race;

namespace PeldaNia.Domain.Models.Race
{
    public class RaceBibAssignmentModel
    {
        public int Id { get; set; }
        public int StartBib { get; set; }
        public int EndBib { get; set; }
        public int AvailableBib { get; set; }
        public int LastAssignedBib { get; set; }
        public bool IsDisabled { get; set; }
        public int? NextBib { get; set; }
        /// <summary>
        /// Both navigation objects start as new empty instances, so a fresh model never holds null
        /// here.
        /// </summary>
        public EventEditModel Event { get; set; } = new EventEditModel();
        public RaceModel Race { get; set; } = new RaceModel();
    }
}
