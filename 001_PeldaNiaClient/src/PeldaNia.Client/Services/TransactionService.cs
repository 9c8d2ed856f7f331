/*
 * Turns the stored registration into a transaction order for pricing and for payment, and wraps
 * the API charge calls. Exceptions are returned inside service results instead of being thrown.
 * PriceAsync and ProcessAsync each build a new order, with a new key, from the participants that
 * passed both validation steps. They then load it into TransactionContext and price or process it
 * there. FinalizeAsync gives every stored participant a new key.
 */
using AutoMapper;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models;
using PeldaNia.Domain.Models.Pricing;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Teams;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Services;
using PeldaNia.Domain.Services.Interfaces;

namespace PeldaNia.Client.Services
{
    public class TransactionService
    {
        private readonly PersistService _persistService;
        private readonly IMapper _mapper;
        private readonly TransactionContext _transactionContext;
        private readonly ErrorContext _errorContext;
        private readonly EventContext _eventContext;
        private readonly ApiClient _apiClient;

        public TransactionService(PersistService persistService, IMapper mapper, TransactionContext transactionContext, ErrorContext errorContext, EventContext eventContext, ApiClient apiClient)
        {
            _persistService = persistService;
            _mapper = mapper;
            _transactionContext = transactionContext;
            _errorContext = errorContext;
            _eventContext = eventContext;
            _apiClient = apiClient;
        }

        /// <summary>
        /// Replaces every stored participant's Key with a new Guid and saves. When no registration
        /// is stored, the null access ends in the catch and comes back as an error result.
        /// </summary>
        public async Task<IServiceResult> FinalizeAsync()
        {
            try
            {
                var registration = await _persistService.Read<RegistrationModel>();

                UpdateParticipantKeys(registration);

                await _persistService.Save(registration);

                return new ServiceResult();
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex);
            }
        }

        public async Task<IServiceResult<PricingModel>> PriceAsync()
        {
            try
            {
                var transaction = new TransactionOrderModel
                {
                    Key = $"{Guid.NewGuid()}",
                };

                var registration = await _persistService.Read<RegistrationModel>();
                foreach (var uiModel in registration.Participants)
                {
                    var racerRegistrationModel = GetRacerRegistrationModel(uiModel);
                    if (racerRegistrationModel != null)
                    {
                        transaction.RacerRagistrations.Add(racerRegistrationModel);
                    }
                }

                // Order email is the first included participant's email, which
                // GetRacerRegistrationModel takes from that participant's UserEmail. ProcessAsync
                // uses the registration's UserEmail instead.
                transaction.Email = transaction.RacerRagistrations.FirstOrDefault()?.Email;
                transaction.PromoCodes = registration.PromoCodes;

                await _transactionContext.LoadTransactionAsync(transaction);
                await _transactionContext.PriceAsync();

                // The price is read from TransactionContext.Pricing after
                // TransactionContext.PriceAsync has run on the loaded order.
                return new ServiceResult<PricingModel>(_transactionContext.Pricing);
            }
            catch (Exception ex)
            {
                return new ServiceResult<PricingModel>(null, ex);
            }
        }

        public async Task<IServiceResult> ProcessAsync(string token)
        {
            try
            {
                var transaction = new TransactionOrderModel
                {
                    Key = $"{Guid.NewGuid()}",
                };

                var registration = await _persistService.Read<RegistrationModel>();

                foreach (var uiModel in registration.Participants)
                {
                    var racerRegistrationModel = GetRacerRegistrationModel(uiModel);
                    if (racerRegistrationModel != null)
                    {
                        transaction.RacerRagistrations.Add(racerRegistrationModel);
                    }
                }

                // The description covers every stored participant, including ones left out of the
                // order. It uses each event's TransactionDescription, or the event name when that
                // is null, joined by " | ". For example, events A and B give "A | B".
                List<string> desc = new List<string>();
                foreach (var participant in registration.Participants)
                {
                    await _eventContext.LoadEventAsync(participant.EventId, participant.DayId);

                    // EventContext keeps one current event, so Current is read right after each
                    // load, before the next participant's load replaces it.
                    var eventModel = _eventContext.Current;
                    
                    string description = eventModel.Config.TransactionDescription ?? eventModel.Name;
                    desc.Add(description);
                }

                transaction.Token = token;
                transaction.Email = registration.UserEmail;
                transaction.Description = string.Join(" | ", desc.ToArray());
                transaction.PromoCodes = registration.PromoCodes;
                
                await _transactionContext.LoadTransactionAsync(transaction);
                
                await _transactionContext.ProcessAsync();

                return new ServiceResult();
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "There was an error processing this order.");
            }
        }

        public async Task<IServiceResult> ChargeAsync(int chargeId, string token, bool sendEmail)
        {
            try
            {
                // The method is declared with the non-generic result, but on success it returns a
                // ServiceResult<TransactionChargeModel> holding the charge. A null charge becomes
                // an error result.
                var charge = await _apiClient.TransactionChargeAsync(chargeId, token, sendEmail);
                if (charge == null)
                {
                    return new ServiceResult(new Exception("Error processing charge"));
                }

                return new ServiceResult<TransactionChargeModel>(charge);
            }
            catch (Exception ex)
            {
                return new ServiceResult(ex, "There was an error processing this order.");
            }
        }

        public async Task<IServiceResult<TransactionChargeModel>> LoadChargeAsync(int chargeId)
        {
            try
            {
                var charge = await _apiClient.GetTransactionCharge(chargeId);

                return new ServiceResult<TransactionChargeModel>(charge);
            }
            catch (Exception ex)
            {
                // Exceptions from the API call become an error result with a fixed message.
                return new ServiceResult<TransactionChargeModel>(null, ex, "There was an error loading transaction.");
            }
        }

        private RacerRegistrationModel? GetRacerRegistrationModel(RacerRegistrationUiModel uiModel)
        {
            // Returns null unless both step flags are set, so unvalidated participants are left
            // out of priced and processed orders. IsValidated is therefore true on every model
            // returned.
            if (uiModel.IsValidatedStep1 && uiModel.IsValidatedStep2)
            {
                var model = _mapper.Map<RacerRegistrationModel>(uiModel);
                model.IsValidated = uiModel.IsValidatedStep1 && uiModel.IsValidatedStep2;
                model.Email = uiModel.UserEmail;
                // "Me" gives Self, "A minor" gives Minor, and any other value, including null,
                // gives OtherAdult.
                model.RegisterFor = uiModel.WhoRadio == "Me" ? RegistrationFor.Self : uiModel.WhoRadio == "A minor" ? RegistrationFor.Minor : RegistrationFor.OtherAdult;

                // A missing Key gets a new Guid on the order copy only, not in storage.
                if (String.IsNullOrEmpty(model.Key))
                {
                    model.Key = $"{Guid.NewGuid()}";
                }

                return model;
            }

            return null;
        }

        private void UpdateParticipantKeys(RegistrationModel model)
        {
            foreach (var participant in model.Participants)
            {
                participant.Key = $"{Guid.NewGuid()}";
            }
        }
    }
}
