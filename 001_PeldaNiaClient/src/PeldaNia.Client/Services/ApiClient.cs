// The PeldaNia backend API, one REST route per call, relative to the HttpClient's base address.
// Bodies and answers are JSON (System.Text.Json, web defaults: camelCase, case-insensitive).
// A GET answered 404 gives null (or false); any other failure status throws.
//
//   GET  api/events/days                                      -> List<EventDayCalendarModel>  upcoming days of all events
//   GET  api/events/{eventId}/days                            -> List<EventDayModel>          open days of one event
//   GET  api/events/{eventId}/days/{dayId}                    -> EventModel                   the event, EventDate = that day, Config, Races
//   GET  api/events/{eventId}/days/{dayId}/config             -> EventConfigModel             the day's config
//   GET  api/events/{eventId}/days/{dayId}/races              -> List<RaceModel>
//   GET  api/events/{eventId}/days/{dayId}/categories         -> List<RaceCategoryModel>
//   GET  api/days/{dayId}/races/{raceId}/questions           -> QuestionsEnvelopeModel
//   GET  api/events/{eventId}/user-options                    -> UserOptionsModel             genders, states/provinces, country codes
//   GET  api/events/{eventId}/genders                         -> UserGenderModel[]
//   GET  api/events/{eventId}/days/{dayId}/racers/{hash}      -> RacerRegistrationModel       (404: none)
//   GET  api/events/{eventId}/days/{dayId}/teams              -> List<TeamModel>
//   GET  api/events/{eventId}/days/{dayId}/teams/find?name=   -> TeamModel                    (404: no team of that name)
//   GET  api/events/{eventId}/days/{dayId}/team-categories    -> List<TeamCategoryModel>
//   GET  api/events/{eventId}/days/{dayId}/addons             -> List<AddonModel>
//   GET  api/events/{eventId}/days/{dayId}/charities          -> List<DonationsCharityModel>
//   GET  api/product-categories                               -> List<ProductCategoryModel>
//   GET  api/gofundraise/campaigns/{campaignId}/charities     -> List<GoFundraiseCharityModel>
//   POST api/referrals/validate   body ReferralValidationModel -> bool
//   POST api/mailchimp/users      body { eventId, dayId, email, firstName, lastName, phone, distance } -> (no content)
//   POST api/errors               body { error: LastError, registration: RegistrationModel, path, extra } -> (no content)
//   POST api/transactions/price   body TransactionOrderModel   -> PricingModel
//   POST api/transactions/process body TransactionOrderModel   -> OrderSummaryModel            (fails unless the token pays)
//   GET  api/charges/{chargeId}                               -> TransactionChargeModel       (404 throws: no such charge)
//   POST api/charges/{chargeId}/pay body { token, sendEmail }  -> TransactionChargeModel       (fails unless the token pays)

using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using PeldaNia.Client.Models;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Pricing;
using PeldaNia.Domain.Models.Product;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Teams;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Models.User;

namespace PeldaNia.Client.Services
{
    public class ApiClient
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
        private readonly HttpClient _http;

        public ApiClient(HttpClient http)
        {
            _http = http;
        }

        public Task<List<EventDayCalendarModel>> GetAllEventDaysAsync() => GetAsync<List<EventDayCalendarModel>>("api/events/days");

        public Task<List<EventDayModel>> GetEventDaysAsync(int eventId) => GetAsync<List<EventDayModel>>($"api/events/{eventId}/days");

        public Task<EventModel> GetEventAsync(int eventId, int dayId) => GetAsync<EventModel>($"api/events/{eventId}/days/{dayId}");

        public Task<EventConfigModel> GetDayConfigAsync(int eventId, int dayId) => GetAsync<EventConfigModel>($"api/events/{eventId}/days/{dayId}/config");

        public Task<List<RaceModel>> GetRacesForEventDayAsync(int eventId, int dayId) => GetAsync<List<RaceModel>>($"api/events/{eventId}/days/{dayId}/races");

        public Task<List<RaceCategoryModel>> GetCategoriesForEventDayAsync(int eventId, int dayId) => GetAsync<List<RaceCategoryModel>>($"api/events/{eventId}/days/{dayId}/categories");

        public Task<QuestionsEnvelopeModel> GetQuestionsForRaceAsync(int raceId, int dayId) => GetAsync<QuestionsEnvelopeModel>($"api/days/{dayId}/races/{raceId}/questions");

        public Task<UserOptionsModel> GetUserOptionsAsync(int eventId) => GetAsync<UserOptionsModel>($"api/events/{eventId}/user-options");

        public Task<UserGenderModel[]> GetUserGenderOptionsAsync(int eventId) => GetAsync<UserGenderModel[]>($"api/events/{eventId}/genders");

        public Task<RacerRegistrationModel> GetRacerRegistrationModelAsync(int eventId, int dayId, string hashedId) =>
            GetAsync<RacerRegistrationModel>($"api/events/{eventId}/days/{dayId}/racers/{Uri.EscapeDataString(hashedId)}");

        public Task<List<TeamModel>> GetClientTeamsAsync(int eventId, int dayId) => GetAsync<List<TeamModel>>($"api/events/{eventId}/days/{dayId}/teams");

        public Task<TeamModel> DoesTeamExistAsync(int eventId, int dayId, string teamName) =>
            GetAsync<TeamModel>($"api/events/{eventId}/days/{dayId}/teams/find?name={Uri.EscapeDataString(teamName ?? "")}");

        public Task<List<TeamCategoryModel>> GetTeamCategoriesAsync(int eventId, int dayId) => GetAsync<List<TeamCategoryModel>>($"api/events/{eventId}/days/{dayId}/team-categories");

        public Task<List<AddonModel>> GetAddonsAsync(int eventId, int dayId) => GetAsync<List<AddonModel>>($"api/events/{eventId}/days/{dayId}/addons");

        public Task<List<DonationsCharityModel>> GetCharitiesAsync(int eventId, int dayId) => GetAsync<List<DonationsCharityModel>>($"api/events/{eventId}/days/{dayId}/charities");

        public Task<List<ProductCategoryModel>> GetProductCategoriesAsync() => GetAsync<List<ProductCategoryModel>>("api/product-categories");

        public Task<List<GoFundraiseCharityModel>> GetGoFundraiseEventCharitiesAync(string campaignId) =>
            GetAsync<List<GoFundraiseCharityModel>>($"api/gofundraise/campaigns/{Uri.EscapeDataString(campaignId ?? "")}/charities");

        public Task<bool> DoesReferralExistAsync(ReferralValidationModel referral) => PostAsync<bool>("api/referrals/validate", referral);

        public Task UpdateUserAsync(int eventId, string dayId, string email, string firstName, string lastName, string phone, string distance) =>
            PostAsync("api/mailchimp/users", new { eventId, dayId, email, firstName, lastName, phone, distance });

        public Task ExportErrorAsync(LastError error, RegistrationModel registration, string path, string extra) =>
            PostAsync("api/errors", new { error, registration, path, extra });

        public Task<PricingModel> PriceTransactionAsync(TransactionOrderModel transaction) => PostAsync<PricingModel>("api/transactions/price", transaction);

        public Task<OrderSummaryModel> ProcessTransactionAsync(TransactionOrderModel transaction) => PostAsync<OrderSummaryModel>("api/transactions/process", transaction);

        public Task<TransactionChargeModel> GetTransactionCharge(int chargeId) => _http.GetFromJsonAsync<TransactionChargeModel>($"api/charges/{chargeId}", JsonOptions);

        public Task<TransactionChargeModel> TransactionChargeAsync(int chargeId, string token, bool sendEmail) =>
            PostAsync<TransactionChargeModel>($"api/charges/{chargeId}/pay", new { token, sendEmail });

        private async Task<T> GetAsync<T>(string route)
        {
            using var response = await _http.GetAsync(route);
            if (response.StatusCode == HttpStatusCode.NotFound) return default;
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
        }

        private async Task<T> PostAsync<T>(string route, object body)
        {
            using var response = await SendAsync(route, body);
            return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
        }

        private async Task PostAsync(string route, object body)
        {
            using var response = await SendAsync(route, body);
        }

        private async Task<HttpResponseMessage> SendAsync(string route, object body)
        {
            var response = await _http.PostAsJsonAsync(route, body, JsonOptions);
            if (!response.IsSuccessStatusCode)
            {
                var message = await response.Content.ReadAsStringAsync();
                response.Dispose();
                throw new HttpRequestException(string.IsNullOrWhiteSpace(message) ? $"{route}: {(int)response.StatusCode} {response.ReasonPhrase}" : message, null, response.StatusCode);
            }
            return response;
        }
    }
}
