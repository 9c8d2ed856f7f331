// Stand-in for the PeldaNia backend's database and pricing/payment services: an in-memory store loaded from
// data.json, the pricing of an order from the registrations sent, and the processing of orders and charges.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Pricing;
using PeldaNia.Domain.Models.Product;
using PeldaNia.Domain.Models.PromoCodes;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Subscription;
using PeldaNia.Domain.Models.Teams;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Domain.Models.User;

namespace PeldaNia.Server;

public class DayData : EventDayModel { [JsonPropertyName("eventId")] public int EventId { get; set; } }
public class RaceData : RaceModel { [JsonPropertyName("dayId")] public int DayId { get; set; } }
public class QuestionData : QuestionModel
{
    [JsonPropertyName("eventId")] public int EventId { get; set; }
    [JsonPropertyName("raceIds")] public List<int> RaceIds { get; set; } = new();   // empty: every race of the event
}
public class RacerData
{
    public string Hash { get; set; }
    public RacerRegistrationModel Registration { get; set; }
}

public class StoreData
{
    public OidcSettings Oidc { get; set; }
    public List<EventModel> Events { get; set; } = new();
    public List<DayData> Days { get; set; } = new();
    public List<RaceData> Races { get; set; } = new();
    public List<RaceCategoryModel> RaceCategories { get; set; } = new();
    public List<QuestionData> Questions { get; set; } = new();
    public UserOptionsModel UserOptions { get; set; } = new();
    public List<RacerData> Racers { get; set; } = new();
    public List<TeamModel> Teams { get; set; } = new();
    public List<TeamCategoryModel> TeamCategories { get; set; } = new();
    public List<DonationsCharityModel> Charities { get; set; } = new();
    public Dictionary<string, List<GoFundraiseCharityModel>> GoFundraiseCampaigns { get; set; } = new();
    public List<AddonModel> Addons { get; set; } = new();
    public List<ProductCategoryModel> ProductCategories { get; set; } = new();
    public List<PromoCodeModel> PromoCodes { get; set; } = new();
    public List<ReferralCodeModel> ReferralCodes { get; set; } = new();
    public List<TransactionChargeModel> Charges { get; set; } = new();
}

/// <summary>An order the client sent that cannot be priced or paid; its message goes back to the client.</summary>
public class OrderException(string message) : Exception(message);

public record ProcessedTransaction(OrderSummaryModel Summary, TransactionOrderModel Order, PricingModel Pricing, decimal AmountPaid, string CardLast4);

public class Store
{
    public const int RaceProductCategoryId = 1;
    static readonly JsonSerializerOptions DataJson = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

    public StoreData Data { get; private init; }
    public ConcurrentDictionary<string, string> IssuedTokens { get; } = new();        // Stripe stand-in token id -> card last 4
    public List<ProcessedTransaction> Transactions { get; } = new();
    public List<JsonElement> MailChimpUpdates { get; } = new();
    public List<JsonElement> ExportedErrors { get; } = new();
    readonly object _lock = new();
    int _nextId = 100000;

    public static Store Load(string path) => new() { Data = JsonSerializer.Deserialize<StoreData>(File.ReadAllText(path), DataJson) };

    static T Clone<T>(T value) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, DataJson), DataJson);

    public object Locked(Func<object> action) { lock (_lock) return action(); }

    // ---- events and days
    public DayData Day(int eventId, int dayId) => Data.Days.FirstOrDefault(d => d.EventId == eventId && d.Id == dayId);

    public EventConfigModel Config(int eventId, int dayId) =>
        Day(eventId, dayId)?.Config ?? Data.Events.FirstOrDefault(e => e.Id == eventId)?.Config;

    EventDayModel DayModel(DayData d) => new() { Id = d.Id, EventDayUtc = d.EventDayUtc, IsDisabled = d.IsDisabled, Config = Config(d.EventId, d.Id) };

    public List<EventDayCalendarModel> UpcomingDays() => Data.Days
        .Where(d => !d.IsDisabled && d.EventDayUtc >= DateTime.UtcNow.Date)
        .OrderBy(d => d.EventDayUtc)
        .Select(d => new EventDayCalendarModel
        {
            Id = d.Id, EventDayUtc = d.EventDayUtc, IsDisabled = d.IsDisabled, IsUpcoming = true,
            Config = Config(d.EventId, d.Id), Event = Data.Events.First(e => e.Id == d.EventId),
        }).ToList();

    public List<EventDayModel> EventDays(int eventId) =>
        Data.Days.Where(d => d.EventId == eventId).OrderBy(d => d.EventDayUtc).Select(DayModel).ToList();

    public EventModel Event(int eventId, int dayId)
    {
        var day = Day(eventId, dayId);
        if (day == null) return null;
        var model = Clone(Data.Events.First(e => e.Id == eventId));
        model.EventDate = DayModel(day);
        model.Config = Config(eventId, dayId);
        model.Races = Races(eventId, dayId);
        return model;
    }

    public List<RaceModel> Races(int eventId, int dayId) =>
        Data.Races.Where(r => r.EventId == eventId && r.DayId == dayId).OrderBy(r => r.DisplayOrder).Cast<RaceModel>().ToList();

    public List<RaceCategoryModel> Categories(int eventId, int dayId)
    {
        var races = Races(eventId, dayId);
        return Data.RaceCategories.Where(c => c.EventId == eventId && (c.EventDayId == 0 || c.EventDayId == dayId) && !c.IsDisabled)
            .OrderBy(c => c.DisplayOrder)
            .Select(c => { var copy = Clone(c); copy.Races = races.Where(r => r.CategoryId == c.Id).ToList(); return copy; })
            .ToList();
    }

    public QuestionsEnvelopeModel Questions(int dayId, int raceId)
    {
        var race = Data.Races.FirstOrDefault(r => r.Id == raceId && r.DayId == dayId);
        if (race == null) return null;
        return new QuestionsEnvelopeModel
        {
            RaceId = raceId,
            Questions = Data.Questions.Where(q => q.EventId == race.EventId && (q.RaceIds.Count == 0 || q.RaceIds.Contains(raceId)))
                .Cast<QuestionModel>().ToList(),
        };
    }

    public RacerRegistrationModel Racer(int eventId, int dayId, string hash) => Data.Racers
        .FirstOrDefault(r => r.Hash == hash && r.Registration.EventId == eventId && r.Registration.DayId == dayId)?.Registration;

    // ---- teams, referrals
    public List<TeamModel> Teams(int eventId, int dayId) =>
        Data.Teams.Where(t => t.EventId == eventId && (t.EventDayId == null || t.EventDayId == dayId) && !t.IsDisabled).ToList();

    public TeamModel FindTeam(int eventId, int dayId, string name) =>
        Teams(eventId, dayId).FirstOrDefault(t => string.Equals(t.TeamName?.Trim(), name?.Trim(), StringComparison.OrdinalIgnoreCase));

    public bool ReferralExists(ReferralValidationModel v) => Data.ReferralCodes.Any(c =>
        string.Equals(c.Code, v.Code?.Trim(), StringComparison.OrdinalIgnoreCase) && c.EventId == v.EventId && (c.EventDayId == 0 || c.EventDayId == v.DayId));

    // ---- pricing
    PromoCodeModel ValidPromo(string code, int eventId) => Data.PromoCodes.FirstOrDefault(p =>
        string.Equals(p.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase) && p.Event?.Id == eventId && p.IsDisabled != true
        && p.StartTimeUtc <= DateTime.UtcNow && (p.EndTimeUtc == null || p.EndTimeUtc > DateTime.UtcNow)
        && (p.TransactionLimit == null || p.OrderRedemptionCount < p.TransactionLimit));

    static decimal Discount(PromoCodeModel promo, decimal amount) =>
        Math.Min(amount, string.Equals(promo.Type?.PromoType, "Percent", StringComparison.OrdinalIgnoreCase) ? Math.Round(amount * promo.Amount / 100m, 2) : promo.Amount);

    public PricingModel Price(TransactionOrderModel order)
    {
        if (order?.RacerRagistrations == null || order.RacerRagistrations.Count == 0)
            throw new OrderException("The order has no registrations.");

        var first = order.RacerRagistrations[0];
        var priced = new PricingOrderModel { Key = order.Key, EventId = first.EventId, EventDayId = first.DayId, PromoCodes = order.PromoCodes ?? new() };
        var pricing = new PricingModel { PromoCodes = priced.PromoCodes, Orders = { priced } };
        var messages = new List<string>();
        bool anyPlan = false;

        foreach (var reg in order.RacerRagistrations)
        {
            var race = Data.Races.FirstOrDefault(r => r.Id == reg.RaceId && r.EventId == reg.EventId && r.DayId == reg.DayId)
                ?? throw new OrderException($"Race {reg.RaceId} is not offered on day {reg.DayId} of event {reg.EventId}.");
            var config = Config(reg.EventId, reg.DayId);
            var promos = (order.PromoCodes ?? new()).Select(c => ValidPromo(c, reg.EventId)).Where(p => p != null).Distinct().ToList();
            var deliverable = new PricingOrderDeliverableModel { Key = reg.Key, Donations = { Key = reg.Key } };

            // race, then add-ons times quantity; each with the first promo code that applies to it
            var items = new List<(PricingProductModel Product, string Name, List<SubscriptionProductModel> Plans, int? PlanId, int? Payments)>();
            var raceProduct = new PricingProductModel { Id = race.ProductId, CategoryId = RaceProductCategoryId, TotalAmount = race.Price + race.Fees };
            items.Add((raceProduct, race.Name, race.SubscriptionProducts, reg.SubscriptionProductId, reg.SubscriptionNumPayments));
            foreach (var wanted in reg.Addons.Where(a => a.Quantity > 0))
            {
                var addon = Data.Addons.FirstOrDefault(a => a.Id == wanted.Id && a.EventDayId == reg.DayId && a.Event?.Id == reg.EventId)
                    ?? throw new OrderException($"Add-on {wanted.Id} is not offered on day {reg.DayId} of event {reg.EventId}.");
                if (addon.MaxQuantity is int max && wanted.Quantity > max)
                    throw new OrderException($"At most {max} of {addon.Name} may be ordered.");
                var option = addon.Options.FirstOrDefault(o => o.Id == wanted.SelectedOption);
                var unit = option?.PriceOverride ?? addon.Price;
                items.Add((new PricingProductModel { Id = addon.Product?.Id ?? addon.EventProductId, CategoryId = addon.Category?.Id ?? 0, TotalAmount = unit * wanted.Quantity },
                    addon.Name, addon.SubscriptionProducts, wanted.SubscriptionProductId, wanted.SubscriptionNumPayments));
            }

            foreach (var (product, _, _, _, _) in items)
            {
                var promo = promos.FirstOrDefault(p => p.ApplyTo?.Id != (int)PromoCodeType.Orders && AppliesTo(p, product, race.Id));
                product.PromoSavings = promo == null ? 0 : Discount(promo, product.TotalAmount);
                product.PromoPrice = product.TotalAmount - product.PromoSavings;
                deliverable.Products.Add(product);
            }

            // donations plus the event's donation fee percent
            var feePercent = config?.DonationsConfig?.DonationsFeePercent ?? 0;
            foreach (var gift in reg.Charities.Where(c => c.DonationAmount > 0))
            {
                var charity = Data.Charities.FirstOrDefault(c => c.Id == gift.CharityId && c.EventId == reg.EventId)
                    ?? throw new OrderException($"Charity {gift.CharityId} does not take donations for event {reg.EventId}.");
                deliverable.Donations.Charities.Add(new PricingCharityModel
                {
                    CharityId = charity.Id, CharityName = charity.CharityName, DonationAmount = gift.DonationAmount,
                    OnBehalfOf = string.IsNullOrEmpty(gift.OtherBehalfName) ? gift.DonationOnBehalfOf : gift.OtherBehalfName,
                    FeeAmount = Math.Round(gift.DonationAmount * feePercent / 100m, 2),
                });
            }
            deliverable.Donations.TotalDonationAmount = deliverable.Donations.Charities.Sum(c => c.DonationAmount);
            deliverable.Donations.TotalFeeAmount = deliverable.Donations.Charities.Sum(c => c.FeeAmount);

            // payment plans: the plans on offer, and the split of the plan chosen for each product
            decimal later = 0, planFees = 0;
            foreach (var (product, name, plans, planId, payments) in items)
            {
                foreach (var plan in plans.Where(p => !pricing.AvailableSubscriptions.Any(a => a.Id == p.Id)))
                    pricing.AvailableSubscriptions.Add(new PricingSubscriptionModel
                    {
                        Id = plan.Id, Name = plan.Name, SubText = plan.SubText, LongDesc = plan.LongDesc, EventDayId = reg.DayId,
                        ProductId = product.Id, PaymentScheme = plan.PaymentScheme, IsOpenEnded = plan.PaymentScheme.IsOpenEnded(),
                        MinPayments = plan.PaymentScheme.MinPayments ?? 2, MaxPayments = plan.PaymentScheme.MaxPayments ?? 0,
                    });
                if (planId is not > 0) continue;
                var chosen = plans.FirstOrDefault(p => p.Id == planId) ?? throw new OrderException($"Payment plan {planId} is not offered for {name}.");
                var schedule = Split(product, chosen, payments);
                deliverable.SubscriptionSchedules.Add(schedule);
                later += schedule.Payments.Skip(1).Sum(p => p.TotalAmount + p.TotalFeeAmount);
                planFees += schedule.Payments.Sum(p => p.TotalFeeAmount);
            }

            deliverable.PromoAmount = deliverable.Products.Sum(p => p.PromoSavings);
            deliverable.TotalAmount = deliverable.Products.Sum(p => p.PromoPrice) + deliverable.Donations.TotalDonationAmount + deliverable.Donations.TotalFeeAmount + planFees;
            if (deliverable.SubscriptionSchedules.Count > 0)
            {
                anyPlan = true;
                deliverable.SubscriptionAdjustedAmount = deliverable.TotalAmount - later;
            }
            priced.Deliverables.Add(deliverable);
            priced.OriginalTotal += deliverable.Products.Sum(p => p.TotalAmount);
            priced.SubTotal += deliverable.Products.Sum(p => p.PromoPrice);
            priced.PromoSavings += deliverable.PromoAmount;
            priced.DonationTotal += deliverable.Donations.TotalDonationAmount;
            priced.DonationFeeAmount += deliverable.Donations.TotalFeeAmount;
            priced.ServiceFee += planFees;
            foreach (var promo in promos.Where(p => (p.ApplyTo?.Id == (int)PromoCodeType.Orders || deliverable.Products.Any(x => x.PromoSavings > 0 && AppliesTo(p, x, race.Id)))
                         && !priced.ValidPromoCodes.Any(v => v.Code == p.Code && v.EventId == reg.EventId && v.DayId == reg.DayId)))
                priced.ValidPromoCodes.Add(new ValidPromoModel
                {
                    Code = promo.Code, EventId = reg.EventId, DayId = reg.DayId, PromoType = promo.ApplyTo?.Id ?? 0,
                    EnabledRaces = promo.PromoRaces.Where(r => r.IsEnabled).Select(r => r.Race.Id).ToList(),
                });
        }

        // an order-wide promo code comes off the order's products once
        var orderPromo = (order.PromoCodes ?? new()).Select(c => ValidPromo(c, first.EventId)).FirstOrDefault(p => p?.ApplyTo?.Id == (int)PromoCodeType.Orders);
        var orderDiscount = orderPromo == null ? 0 : Discount(orderPromo, priced.SubTotal);
        priced.PromoSavings += orderDiscount;
        priced.SubTotal -= orderDiscount;
        priced.TotalAmount = priced.Deliverables.Sum(d => d.TotalAmount) - orderDiscount;
        if (anyPlan) priced.SubscriptionAdjustedAmount = priced.Deliverables.Sum(d => d.SubscriptionAdjustedAmount ?? d.TotalAmount) - orderDiscount;

        foreach (var code in pricing.PromoCodes.Where(c => !priced.ValidPromoCodes.Any(v => string.Equals(v.Code, c, StringComparison.OrdinalIgnoreCase))))
            messages.Add($"Promo code {code} does not apply to this order.");
        priced.PromoMessaging = string.Join(" ", messages);
        priced.PromoDetails = string.Join(", ", priced.ValidPromoCodes.Select(v => v.Code).Distinct());

        pricing.TotalAmount = priced.TotalAmount;
        pricing.SubTotal = priced.SubTotal;
        pricing.OriginalTotal = priced.OriginalTotal;
        pricing.DonationTotal = priced.DonationTotal;
        pricing.PromoSavings = priced.PromoSavings;
        pricing.SubscriptionAdjustedAmount = priced.SubscriptionAdjustedAmount;
        pricing.PromoMessaging = priced.PromoMessaging;
        pricing.PromoDetails = priced.PromoDetails;
        pricing.ValidPromoCodes = priced.ValidPromoCodes;
        return pricing;
    }

    static bool AppliesTo(PromoCodeModel promo, PricingProductModel product, int raceId)
    {
        var races = promo.PromoRaces.Where(r => r.IsEnabled).Select(r => r.Race.Id).ToList();
        var addons = promo.PromoAddons.Where(a => a.IsEnabled).Select(a => a.StoreProduct.Product?.Id ?? a.StoreProduct.EventProductId).ToList();
        return product.CategoryId == RaceProductCategoryId
            ? (races.Count == 0 && addons.Count == 0) || races.Contains(raceId)
            : addons.Contains(product.Id);
    }

    /// <summary>Splits a product's price by a payment plan: the first payment today, the rest monthly.</summary>
    static PricingSubscriptionPaymentScheduleModel Split(PricingProductModel product, SubscriptionProductModel plan, int? numPayments)
    {
        var scheme = plan.PaymentScheme;
        var amount = product.PromoPrice;
        var parts = new List<decimal>();
        if (scheme.IsOpenEnded())
        {
            for (var left = amount; left > 0; left -= scheme.PaymentAmountPerInterval.Value)
                parts.Add(Math.Min(left, scheme.PaymentAmountPerInterval.Value));
        }
        else
        {
            int min = scheme.MinPayments ?? 2, max = scheme.MaxPayments ?? min;
            var n = Math.Clamp(numPayments ?? min, min, Math.Max(min, max));
            var firstPart = scheme.InitailPaymentPercentage > 0 ? Math.Round(amount * scheme.InitailPaymentPercentage.Value / 100m, 2) : Math.Round(amount / n, 2);
            parts.Add(firstPart);
            var each = Math.Round((amount - firstPart) / (n - 1), 2);
            for (var i = 1; i < n; i++) parts.Add(i < n - 1 ? each : amount - parts.Sum());
        }
        var today = DateTime.UtcNow.Date;
        return new PricingSubscriptionPaymentScheduleModel
        {
            ProductId = product.Id,
            Payments = parts.Select((p, i) => new PricingSubscriptionPaymentModel { PaymentDateUtc = today.AddMonths(i), TotalAmount = p, TotalFeeAmount = scheme.FeeAmountPerPayment ?? 0 }).ToList(),
        };
    }

    // ---- payment
    /// <summary>Takes a payment: a total of 0 goes through with token "NA", anything else needs a token the Stripe stand-in issued.</summary>
    string Pay(decimal amount, string token)
    {
        if (amount <= 0 && token == "NA") return null;
        if (token != null && token != "NA" && IssuedTokens.TryRemove(token, out var last4)) return last4;
        throw new OrderException(amount <= 0 ? "Nothing to pay: the token must be \"NA\"."
            : token == "NA" || string.IsNullOrEmpty(token) ? $"A card payment of {amount:0.00} is required." : "Your card was declined.");
    }

    public OrderSummaryModel Process(TransactionOrderModel order) => (OrderSummaryModel)Locked(() =>
    {
        var pricing = Price(order);
        var due = pricing.SubscriptionAdjustedAmount ?? pricing.TotalAmount;
        var last4 = Pay(due, order.Token);
        var summary = new OrderSummaryModel { OrderReference = $"PN-{++_nextId}" };
        foreach (var reg in order.RacerRagistrations)
        {
            var racerId = ++_nextId;
            var race = Data.Races.First(r => r.Id == reg.RaceId && r.EventId == reg.EventId);
            if (race.QuantityRemaining is int left)
            {
                race.QuantityRemaining = left - 1;
                race.IsSoldOut = left - 1 <= 0;
            }
            string ownCode = null;
            if (Config(reg.EventId, reg.DayId)?.ReferralsConfig?.EnableReferrals == true)
            {
                ownCode = $"{Config(reg.EventId, reg.DayId).ReferralsConfig.ReferralPrefix}{racerId}";
                Data.ReferralCodes.Add(new ReferralCodeModel { Id = racerId, Code = ownCode, EventId = reg.EventId, EventDayId = reg.DayId });
            }
            if (!string.IsNullOrWhiteSpace(reg.CreatedTeamName) && FindTeam(reg.EventId, reg.DayId, reg.CreatedTeamName) == null)
                Data.Teams.Add(new TeamModel
                {
                    Id = ++_nextId, TeamName = reg.CreatedTeamName.Trim(), EventId = reg.EventId, EventDayId = reg.DayId,
                    CategoryId = reg.CreatedTeamCategoryId, EnablePassword = reg.CreatedTeamPasswordEnabled, Password = reg.CreatedTeamPassword,
                    CaptainFirstName = reg.FirstName, CaptainLastName = reg.LastName, CaptainEmail = reg.ParticipantEmail ?? reg.Email,
                });
            summary.RegistrationSummary.Add(new RegistrationSummaryModel { Key = reg.Key, RacerId = racerId, ReferralCode = ownCode });
        }
        foreach (var code in pricing.ValidPromoCodes.Select(v => v.Code).Distinct(StringComparer.OrdinalIgnoreCase))
            foreach (var promo in Data.PromoCodes.Where(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase)))
                promo.OrderRedemptionCount++;
        Transactions.Add(new ProcessedTransaction(summary, order, pricing, due, last4));
        return summary;
    });

    public TransactionChargeModel Charge(int id) => Data.Charges.FirstOrDefault(c => c.Id == id);

    public TransactionChargeModel PayCharge(int id, string token) => (TransactionChargeModel)Locked(() =>
    {
        var charge = Charge(id);
        if (charge == null) return null;
        if (charge.Transaction?.IsCompleted == true) throw new OrderException("This charge has already been paid.");
        var last4 = Pay(charge.Charge.ChargeAmount, token);
        charge.TransactionId = ++_nextId;
        charge.Transaction = new TransactionModel
        {
            IsCompleted = true, TotalAmount = charge.Charge.ChargeAmount, TimestampUtc = DateTime.UtcNow, CardLast4Digits = last4,
            Email = charge.Order?.Transaction?.Email, Description = $"Charge {id}" + (charge.Order == null ? "" : $" on order {charge.Order.OrderReference}"),
        };
        if (last4 != null) charge.PaymentMethod = new TransactionPaymentMethodModel { CardLast4Digits = last4 };
        return charge;
    });
}
