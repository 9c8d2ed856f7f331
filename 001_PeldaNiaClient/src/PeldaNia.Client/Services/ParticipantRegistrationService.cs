/*
 * Keeps a registration for several participants in browser storage as a single RegistrationModel,
 * and gives the registration pages per-participant reads and writes over it. Public methods
 * re-read the stored model (mostly through ReadModel, which drops stale records), change it, and
 * write the whole model back, so no state is held between calls. Participants are addressed by
 * list index. PadParticipantList grows the list with keyed empty entries when a page reads or
 * writes past its end. AutoMapper converts between page models and stored participant entries.
 */
using AutoMapper;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models.Configuration;
using PeldaNia.Client.Models.Pages;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Teams;
using Microsoft.Extensions.Options;

namespace PeldaNia.Client.Services
{
    public class ParticipantRegistrationService
    {
        private readonly PersistService _persistService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Supplies RegistrationCacheExpirationInDays, the age after which ReadModel drops the
        /// stored registration.
        /// </summary>
        private readonly ContextSettings _options;

        public ParticipantRegistrationService(PersistService persistService, IMapper mapper, IOptions<ContextSettings> options)
        {
            _persistService = persistService;
            _mapper = mapper;
            _options = options.Value;
        }

        /// <summary>
        /// Returns the version as left by ReadModel. A stored record with no timestamp keeps its
        /// old version number, so this can be below 7.
        /// </summary>
        public async Task<int> GetVersionAsync()
        {
            var registration = await ReadModel();
            return registration.Vesion;
        }

        /// <summary>
        /// Maps the page model onto the existing participant entry in place, so properties the
        /// mapping does not touch are kept. The page's UserEmail replaces the stored one unless it
        /// is null.
        /// </summary>
        public async Task Save<TModel>(int participantIndex, TModel model) where TModel : RegistrationBasePageModel
        {
            const int VERSION = 7;

            var registration = await ReadModel();
            // Stamping version 7 and the current time on each write keeps the record passing
            // ReadModel's version and expiry checks.
            registration.Vesion = VERSION;
            registration.TimestampUtc = DateTime.UtcNow;

            registration.UserEmail = model.UserEmail ?? registration.UserEmail;

            PadParticipantList(registration, participantIndex);
            _mapper.Map<TModel, RacerRegistrationUiModel>(model, registration.Participants[participantIndex]);

            Console.WriteLine($">>>>>>>>>>>> {registration.Participants[participantIndex].EventProductId}");
            await _persistService.Save(registration);
        }

        /// <summary>
        /// Replaces the whole participant entry with model. Unlike the generic overload, the stored
        /// UserEmail is kept, and model.UserEmail is used only when none is stored.
        /// </summary>
        public async Task Save(int participantIndex, RacerRegistrationUiModel model)
        {
            const int VERSION = 7;

            var registration = await ReadModel();
            registration.Vesion = VERSION;
            registration.TimestampUtc = DateTime.UtcNow;

            registration.UserEmail = registration.UserEmail ?? model.UserEmail;

            PadParticipantList(registration, participantIndex);
            registration.Participants[participantIndex] = model;

            await _persistService.Save(registration);
        }

        public async Task AddCouponCode(string coupon)
        {
            var registration = await ReadModel();
            
            // Nothing is written when the code is already in the list.
            if (registration.PromoCodes.Contains(coupon) == false)
            {
                registration.PromoCodes.Add(coupon);
                await _persistService.Save(registration);

                Console.WriteLine($">>>>>>>>>>>> COupon Code Added");
            }
        }

        /// <summary>
        /// No padding here, so participantIndex must already exist or the list indexer throws. Only
        /// the timestamp is refreshed, not the version.
        /// </summary>
        public async Task SaveSubscriptionInfo(int participantIndex, int subscriptionId, int paymentNum)
        {
            var registration = await ReadModel();
            
            var participant = registration.Participants[participantIndex];
            participant.SubscriptionProductId = subscriptionId;
            participant.SubscriptionNumPayments = paymentNum;
            registration.TimestampUtc = DateTime.UtcNow;

            Console.WriteLine($"--------> Saving subscription, Participant Index: {participantIndex}, Id: {subscriptionId}, Payments: {paymentNum}");
            await _persistService.Save(registration);
        }

        public async Task SaveAddonSubscriptionInfo(int participantIndex, int addonId, int subscriptionId, int? paymentNum, bool isOngoing = false)
        {
            var registration = await ReadModel();
            
            var participant = registration.Participants[participantIndex];
            // addonId must match an addon already on the participant, since the assignments below
            // use the result directly.
            AddonRegistrationModel? addon = participant.Addons.FirstOrDefault(x => x.Id == addonId);
            addon.SubscriptionProductId = subscriptionId;
            addon.SubscriptionNumPayments = paymentNum;
            addon.IsOngoing = isOngoing;
            registration.TimestampUtc = DateTime.UtcNow;

            Console.WriteLine($"--------> Saving addon subscription, Participant Index: {participantIndex}, AddonId: {addonId}, Id: {subscriptionId}, Payments: {paymentNum}");
            await _persistService.Save(registration);
        }

        /// <summary>
        /// Reads storage directly instead of through ReadModel, so expiry and version checks are
        /// skipped, and nothing happens when no registration is stored. The source entry's mapped
        /// fields are copied onto the destination entry in place.
        /// </summary>
        public async Task Clone(int sourceIndex, int destIndex)
        {
            var registration = await _persistService.Read<RegistrationModel>();
            if (registration == null) return;

            PadParticipantList(registration, sourceIndex);
            PadParticipantList(registration, destIndex);

            _mapper.Map<RacerRegistrationUiModel, RacerRegistrationUiModel>(registration.Participants[sourceIndex], registration.Participants[destIndex]);

            await _persistService.Save(registration);
        }

        /// <summary>
        /// Padding here changes only the in-memory copy and is not saved, so a new slot is stored
        /// only once a later write pads the list again. The entry is mapped into a new TModel.
        /// </summary>
        public async Task<TModel> Read<TModel>(int participantIndex)
        {
            var registration = await ReadModel();
            PadParticipantList(registration, participantIndex);

            return _mapper.Map<TModel>(registration.Participants[participantIndex]);
        }

        public async Task<RegistrationModel> ReadAll()
        {
            return await ReadModel();
        }

        /// <summary>
        /// Expects a stored registration and reads it without ReadModel's checks. Removing the slot
        /// shifts every later participant down one index, so stored indexes held by pages change.
        /// </summary>
        public async Task DeleteAsync(int participantIndex)
        {
            var registration = await _persistService.Read<RegistrationModel>();

            PadParticipantList(registration, participantIndex);
            registration.Participants[participantIndex] = new RacerRegistrationUiModel();
            registration.Participants.RemoveAt(participantIndex);
            registration.TimestampUtc = DateTime.UtcNow;

            await _persistService.Save(registration);
        }

        public async Task ClearAsync()
        {
            await _persistService.Delete<RegistrationModel>();
        }

        /// <summary>
        /// The step setters index the list without padding, so the participant must already exist.
        /// </summary>
        public async Task SetStep1ValidatedAsync(int participantIndex, bool validated)
        {
            Console.WriteLine($"==================XX SetStep1ValidatedAsync({participantIndex}, {validated})");

            var registration = await ReadModel();
            registration.Participants[participantIndex].IsValidatedStep1 = validated;
            await _persistService.Save(registration);
        }

        public async Task SetStep2ValidatedAsync(int participantIndex, bool validated)
        {
            Console.WriteLine($"==================XX SetStep2ValidatedAsync({participantIndex}, {validated})");

            var registration = await ReadModel();
            registration.Participants[participantIndex].IsValidatedStep2 = validated;
            await _persistService.Save(registration);
        }

        public async Task SetStepTeamsValidatedAsync(int participantIndex, bool validated)
        {
            var registration = await ReadModel();
            registration.Participants[participantIndex].IsValidatedTeams = validated;
            await _persistService.Save(registration);
        }

        public async Task SetStepDonationsValidatedAsync(int participantIndex, bool validated)
        {
            var registration = await ReadModel();
            registration.Participants[participantIndex].IsValidatedDonations = validated;
            await _persistService.Save(registration);
        }

        public async Task SetStepAddonsValidatedAsync(int participantIndex, bool validated)
        {
            var registration = await ReadModel();
            registration.Participants[participantIndex].IsValidatedAddons = validated;
            await _persistService.Save(registration);
        }

        /// <summary>
        /// The multi flags belong to the registration as a whole, not to any participant.
        /// </summary>
        public async Task SetMultiAsync(bool isMulti)
        {
            var registration = await ReadModel();
            registration.IsMultiRegistration = isMulti;
            await _persistService.Save(registration);
        }

        public async Task<bool> GetMultiAsync()
        {
            var registration = await ReadModel();
            return registration.IsMultiRegistration;
        }

        public async Task SetMultiSelfAsync(bool isMultiSelf)
        {
            var registration = await ReadModel();
            registration.IsMultiSelfRegistration = isMultiSelf;
            await _persistService.Save(registration);
        }

        public async Task<bool> GetMultiSelfAsync()
        {
            var registration = await ReadModel();
            return registration.IsMultiSelfRegistration;
        }

        /// <summary>
        /// Returns (IsValidatedStep1, IsValidatedStep2). TransactionService includes a participant
        /// in an order only when both are true.
        /// </summary>
        public async Task<Tuple<bool, bool>> GetValidatedStepsAsync(int participantIndex)
        {
            var registration = await ReadModel();
            var participant = registration.Participants[participantIndex];
            
            return Tuple.Create(participant.IsValidatedStep1, participant.IsValidatedStep2);
        }

        /// <summary>
        /// Appends empty entries, each with its own Guid Key, until index is valid. For example,
        /// Count 1 and index 3 adds three entries, giving Count 4. A negative index adds nothing.
        /// </summary>
        private void PadParticipantList(RegistrationModel registration, int index)
        {
            while (registration.Participants.Count <= index)
            {
                var key = $"{Guid.NewGuid()}";
                registration.Participants.Add(new RacerRegistrationUiModel
                {
                    Key = key
                });
            }
        }

        public async Task<int> GetTotalParticipantCountAsync()
        {
            var registration = await ReadModel();
            return registration.Participants.Count;
        }

        /// <summary>
        /// Stamps version 7 but leaves TimestampUtc as given, so an old timestamp can still make
        /// ReadModel drop the model on its next read.
        /// </summary>
        public async Task SaveModelAsync(RegistrationModel model)
        {
            model.Vesion = 7;
            await _persistService.Save(model);
        }

        /// <summary>
        /// Marks the first participant for whom IsMe() holds as IsFirstMe and any later such
        /// participant as IsSelfApplied, clears both flags on everyone else, and returns the first
        /// index or -1. For [other, me, me], index 1 gets IsFirstMe, index 2 gets IsSelfApplied,
        /// and 1 is returned.
        /// </summary>
        public async Task<int> ApplySelfInfoAsync()
        {
            var regs = await ReadAll();

            int firstMeIndex = -1;
            for (int pi = 0; pi < regs.Participants.Count; pi++)
            {
                var me = regs.Participants[pi];
                if (me.IsMe())
                {
                    if (firstMeIndex < 0)
                    {
                        me.IsFirstMe = true;
                        me.IsSelfApplied = false;
                        firstMeIndex = pi;
                    }
                    else
                    {
                        me.IsSelfApplied = true;
                        me.IsFirstMe = false;
                    }
                }
                else
                {
                    me.IsSelfApplied = false;
                    me.IsFirstMe = false;
                }

                Console.WriteLine($"========= {pi}) IsMe: {me.IsMe()}, IsFirstMe: {me.IsFirstMe}, IsSelfApplied: {me.IsSelfApplied}");

                // Each Save re-reads and rewrites the whole stored registration for this one
                // entry.
                await Save(pi, me);
            }

            return firstMeIndex;
        }

        /// <summary>
        /// Performs the same scan as ApplySelfInfoAsync, but sets the flags only on the in-memory
        /// copy and saves nothing, so only the returned index has effect. Entries that are not self
        /// are left untouched.
        /// </summary>
        public async Task<int> ReturnFirstMeIndex()
        {
            var regs = await ReadAll();

            int firstMeIndex = -1;
            for (int pi = 0; pi < regs.Participants.Count; pi++)
            {
                var me = regs.Participants[pi];
                if (me.IsMe())
                {
                    if (firstMeIndex < 0)
                    {
                        me.IsFirstMe = true;
                        me.IsSelfApplied = false;
                        firstMeIndex = pi;
                    }
                    else
                    {
                        me.IsSelfApplied = true;
                        me.IsFirstMe = false;
                    }
                }
            }

            return firstMeIndex;
        }

        /// <summary>
        /// Returns the stored registration, or a new empty one at version 7 when nothing is stored
        /// or the stored record is discarded.
        /// </summary>
        private async Task<RegistrationModel> ReadModel()
        {
            const int VERSION = 7;

            var registration = await _persistService.Read<RegistrationModel>();

            if (registration != null)
            {
                // A record is expired when TimestampUtc plus the configured days is before now.
                // For example, with 30 days, a record saved at day 0 is dropped once more than 30
                // days have passed.
                bool isRegistrationExpired = registration.TimestampUtc.AddDays(_options.RegistrationCacheExpirationInDays) < DateTime.UtcNow;
                bool isVersionInvalid = registration.Vesion < VERSION;

                // check for migration
                if (isVersionInvalid || isRegistrationExpired)
                {
                    // A record with no timestamp is kept and given the current time, keeping its
                    // old version number. Any other stale record is discarded and replaced below.
                    if (registration.TimestampUtc == DateTime.MinValue)
                    {
                        registration.TimestampUtc = DateTime.UtcNow;
                    }
                    else
                    {
                        registration = null;
                    }
                }
            }

            registration ??= new RegistrationModel
            {
                Vesion = VERSION,
                TimestampUtc = DateTime.UtcNow
            };

            return registration;
        }

        public async Task<List<int>> ReturnTransactionEventIdsAsync()
        {
            var registration = await ReadModel();
            // Returns one entry for each distinct EventId across all stored participants.
            return registration.Participants.Select(c => c.EventId).Distinct().ToList();
        }

        /// <summary>
        /// Builds a TeamModel for each team that a participant on dayId created, with that
        /// participant as captain. Ids start at -1 and decrease by one per team, so they are
        /// negative and distinct from each other. Entries with an empty name are skipped without
        /// using an id.
        /// </summary>
        public async Task<List<TeamModel>> ReturnCreatedTeamsForRaceDayAsync(int dayId)
        {
            var registration = await ReadModel();
            List<TeamModel> teams = new List<TeamModel>();

            var participants = registration.Participants.Where(c => c.DayId == dayId && c.CreatedTeamName != null);
            if (participants != null && participants.Any())
            {
                int index = -1;
                foreach (var participant in participants)
                {
                    if (participant.CreatedTeamName != null && participant.CreatedTeamName != "")
                    {
                        var cat = new TeamCategoryModel { Id = participant.CreatedTeamCategoryId, CategoryName = participant.CreatedTeamCategoryName };
                        TeamModel team = new TeamModel { 
                            Id = index, 
                            TeamName = participant.CreatedTeamName, 
                            CaptainFirstName = participant.FirstName, 
                            CaptainLastName = participant.LastName, 
                            CaptainEmail = participant.ParticipantEmail, 
                            EnablePassword = participant.CreatedTeamPasswordEnabled,
                            Password = participant.CreatedTeamPassword,
                            Category = cat
                        };

                        teams.Add(team);
                        index--;
                    }
                }

            }

            return teams;
        }
    }
}
