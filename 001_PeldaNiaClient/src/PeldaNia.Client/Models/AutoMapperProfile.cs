/*
 * Registers AutoMapper maps that move registration data between a shared RacerRegistrationUiModel
 * and each registration step's page model, in both directions, so a page can be filled from that
 * model and its edits written back. The UI model also converts to and from RacerRegistrationModel,
 * and several domain types map onto themselves so they can be copied with the mapper. Members are
 * matched by name under AutoMapper's default conventions.
 */
using AutoMapper;

namespace PeldaNia.Client.Models
{
    public class _AutoMapperProfile : Profile
    {
        public _AutoMapperProfile()
        {
            // Each page model gets a pair of maps; removing one direction stops that page either
            // loading from or saving into the UI model, because AutoMapper throws for a type pair
            // with no registered map.
            CreateMap<Pages.RegistrationParticipantDetailsPageModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Pages.RegistrationParticipantDetailsPageModel>();
            CreateMap<Pages.RegistrationParticipantInfoPageModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Pages.RegistrationParticipantInfoPageModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Pages.RegistrationTeamsPageModel>();
            CreateMap< Pages.RegistrationTeamsPageModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Pages.RegistrationDonationsPageModel>();
            CreateMap<Pages.RegistrationDonationsPageModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Pages.RegistrationAddonsPageModel>();
            CreateMap<Pages.RegistrationAddonsPageModel, Domain.Models.Registration.RacerRegistrationUiModel>();

            CreateMap<Domain.Models.Registration.RacerRegistrationModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            // A self-map lets Map(source, destination) overwrite an existing UI model in place or
            // produce a new copy of one.
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Domain.Models.Registration.RacerRegistrationUiModel>();
            CreateMap<Domain.Models.Registration.RacerRegistrationUiModel, Domain.Models.Registration.RacerRegistrationModel>();

            // These same-type maps exist only so pricing, event and question objects can be copied
            // through the mapper.
            CreateMap<Domain.Models.Pricing.PricingOrderModel, Domain.Models.Pricing.PricingOrderModel>();
            CreateMap<Domain.Models.Pricing.PricingOrderDeliverableModel, Domain.Models.Pricing.PricingOrderDeliverableModel>();
            CreateMap<Domain.Models.Event.EventModel, Domain.Models.Event.EventModel>();
            CreateMap<Domain.Models.Questions.QuestionsEnvelopeModel, Domain.Models.Questions.QuestionsEnvelopeModel>();
            CreateMap<Domain.Models.Questions.QuestionModel, Domain.Models.Questions.QuestionModel>();
            CreateMap<Domain.Models.Questions.QuestionAnswerResponseModel, Domain.Models.Questions.QuestionAnswerResponseModel>();

            // Addons
            CreateMap<Domain.Models.Addons.AddonModel, Domain.Models.Addons.AddonRegistrationModel>();
        }
    }
}
