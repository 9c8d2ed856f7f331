/*
 * Shows one participant's registration summary in a Blazor component and lets the user choose
 * subscriptions for the race and its addons. Each load takes the order pricing from
 * TransactionContext, event data from EventContext and gender options from ApiClient. From these
 * it works out the race product, the addon products, the subscriptions for this day, the promo
 * code that applies and the edit link. Loading can also write: addons that have a paid recurring
 * subscription get one assigned and saved. Each dropdown handler saves through
 * ParticipantRegistrationService, keyed by Index, and then awaits OnSubscriptionUpdate so the
 * parent can refresh.
 */
using AutoMapper;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Pricing;
using Microsoft.AspNetCore.Components;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.Base;
using PeldaNia.Client.Models;
using PeldaNia.Domain.Models.Event;
using System.Linq;
using PeldaNia.Domain.Models.User;
using PeldaNia.Domain.Models.PromoCodes;
using Microsoft.Extensions.Configuration;

namespace PeldaNia.Client.Shared;

public partial class ParticipantSummary : ComponentBase
{
    [Inject]
    private IConfiguration Configuration { get; set; }

    [Inject]
    private EventContext EventContext { get; set; }

    [Inject]
    private TransactionContext TransactionContext { get; set; }

    [Inject]
    private IMapper Mapper { get; set; }

    [Inject]
    private PersistService Persist { get; set; }

    [Inject]
    private ParticipantRegistrationService Registration { get; set; }

    [Inject]
    private ApiClient Api { get; set; }

    /// <summary>
    /// The participant shown here; its Addons entries are changed in place during loading and by
    /// the addon dropdown handlers.
    /// </summary>
    [Parameter]
    public RacerRegistrationUiModel Participant { get; set; }

    /// <summary>
    /// The participant's position, passed to every save call and written into the edit URL as the
    /// index query value.
    /// </summary>
    [Parameter]
    public int Index { get; set; }

    /// <summary>
    /// Awaited after every save with no null check, so the parent must supply it before any save
    /// runs.
    /// </summary>
    [Parameter]
    public Func<Task> OnSubscriptionUpdate { get; set; }

    PricingOrderDeliverableModel _pricingModel = new();
    /// <summary>
    /// Holds the deliverable's CategoryId 1 product, and is null when there is none.
    /// </summary>
    PricingProductModel _raceModel = new();
    List<PricingProductModel> _productModels = new();
    UserGenderModel[] _genderOptions = Array.Empty<UserGenderModel>();
    EventModel _eventModel = new();
    List<PricingSubscriptionModel> _subscriptions = new();
    List<PricingSubscriptionPaymentScheduleModel> _schedules = new();
    /// <summary>
    /// Set to null when the participant has no gender id.
    /// </summary>
    string _genderValue = "";
    string RacerEmail = "";
    string _editParticipantUrl = "";
    List<ValidPromoModel> _promoCodes = new();
    string _participantPromo = "";

    /// <summary>
    /// Query suffix rebuilt on each load, for example "&amp;bypass=true&amp;kiosk=true" when both
    /// flags are set.
    /// </summary>
    private string _additionalParam;

    bool _enableTeams;
    bool _enableDonations;
    bool _enableAddons;
    bool _enableGoFundraise;
    bool _isOrderPromo;
    bool _showSubscriptions;

    protected override async Task OnInitializedAsync()
    {
        // Loading runs here and again in OnParametersSetAsync, so the first render can load twice;
        // the addon auto-save checks SubscriptionProductId, so an addon that already has one is
        // not saved again.
        await LoadPageDataAsync();
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        base.OnAfterRender(firstRender);
    }
    protected override async Task OnParametersSetAsync()
    {
        await LoadPageDataAsync();
    }

    private async Task LoadPageDataAsync()
    {
        // The configuration flag is read first; a missing key reads as false. Further down it is
        // turned off for loaded runners.
        _showSubscriptions = Configuration.GetValue<bool>("SubscriptionSettings:IsAllowed");

        // Pricing-derived fields are filled before the gender and event data.
        await ReadPageInfoAsync();
        _genderOptions = await Api.GetUserGenderOptionsAsync(Participant.EventId);

        var genderId = Participant.Gender.GetValueOrDefault();

        // A gender id of 0 or null gives null; First throws when a non-zero id is not among the
        // event's options.
        _genderValue = genderId > 0
            ? _genderOptions.First(c => c.Id == genderId).Name
            : null;

        // The participant-specific email wins, and the account email is the fallback.
        RacerEmail = Participant.ParticipantEmail ?? Participant.UserEmail;

        await EventContext.LoadEventAsync(Participant.EventId, Participant.DayId);

        Mapper.Map(EventContext.Current, _eventModel);

        _enableTeams = Participant.EnableTeams;
        _enableDonations = Participant.EnableDonations;
        _enableAddons = Participant.EnableAddons;
        _enableGoFundraise = Participant.EnableGoFundraise;

        _additionalParam = Participant.IsBypass ? "&bypass=true" : string.Empty;
        _additionalParam += Participant.IsKiosk ? "&kiosk=true" : string.Empty;

        // Example: EventId 12, DayId 3, Index 1, kiosk only gives
        // "/register/12?day=3&index=1&kiosk=true".
        _editParticipantUrl = $"/register/{Participant.EventId}?day={Participant.DayId}&index={Index}{_additionalParam}";

        // we're not showing subscriptions if the participant
        // is a previously loaded participant
        _showSubscriptions = !Participant.IsLoadedRunner && _showSubscriptions;
    }



    public async Task ReadPageInfoAsync()
    {
        // Makes the rest of the method run after a yield, so the call never completes
        // synchronously.
        await Task.Yield();

        var model = TransactionContext.Pricing;

        if (model != null)
        {
            // Only the first order is searched, and the deliverable is matched on the
            // participant's Key.
            var deliverable = model.Orders[0].Deliverables.FirstOrDefault(c => c.Key == Participant.Key);

            Mapper.Map(deliverable, _pricingModel);

            _promoCodes = model.ValidPromoCodes;
            _isOrderPromo = false;

            // The first valid promo for the same event and day decides the participant's promo.
            if (_promoCodes.FirstOrDefault(c => c.EventId == Participant.EventId && c.DayId == Participant.DayId) != null)
            {
                var promo = _promoCodes.FirstOrDefault(c => c.EventId == Participant.EventId && c.DayId == Participant.DayId);

                // Product and subscription promos apply only when the race is in EnabledRaces.
                // When EnabledRaces is empty, _participantPromo keeps its earlier value. Order
                // promos apply to the participant whatever the race.
                if (promo.PromoType == (int)PromoCodeType.Products || promo.PromoType == (int)PromoCodeType.Sub)
                {
                    if (promo.EnabledRaces.Any())
                    {
                        _participantPromo = promo.EnabledRaces.Contains(Participant.RaceId) ? promo.Code : string.Empty;
                    }
                }
                else if (promo.PromoType == (int)PromoCodeType.Orders)
                {
                    _isOrderPromo = true;
                    _participantPromo = promo.Code;
                }
            }
            else
            {
                _participantPromo = string.Empty;
            }

            // The product with CategoryId 1 is treated as the race entry, and every other product
            // as an addon.
            _raceModel = _pricingModel.Products.FirstOrDefault(c => c.CategoryId == 1);
            _productModels = _pricingModel.Products.Where(c => c.CategoryId != 1).ToList();

            // Keeps only subscriptions for the participant's event day.
            _subscriptions = model.AvailableSubscriptions
                .Where(c => c.EventDayId == Participant.DayId).ToList();

            Console.WriteLine($"-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*");
            Console.WriteLine($"-----> ({Participant.EventId}) Total available subscriptions: {_subscriptions.Count()}");
            Console.WriteLine($"-----> ({Participant.EventId}) Race Model Product Id: {_raceModel?.Id}");

            if (_subscriptions is not null)
            {
                if (_raceModel is not null)
                {
                    // Race subscriptions are only logged here; the race selection is saved by the
                    // dropdown handlers and SavePageInfoAsync.
                    var raceSubs = _subscriptions.Where(c => c.ProductId == _raceModel.Id && c.EventDayId == Participant.DayId).ToList();

                    if (raceSubs is not null && raceSubs.Any())
                    {
                        foreach (var sub in raceSubs)
                        {
                            Console.WriteLine($"-----> ({Participant.EventId}) Race subscripton: {sub.Name} (Product Id: {sub.ProductId})");
                        }
                    }
                }

                if (_productModels is not null && _productModels.Any())
                {
                    var productIds = _productModels.Select(c => c.Id).ToList();

                    var addonSubscriptions = _subscriptions.Where(c => productIds.Contains(c.ProductId) && c.EventDayId == Participant.DayId).ToList();

                    // Addon matching runs only when the participant has at least one addon.
                    if (addonSubscriptions is not null && Participant.Addons is not null && Participant.Addons.Any())
                    {
                        foreach (var sub in addonSubscriptions)
                        {
                            Console.WriteLine($"-----> Addon subscripton: {sub.Name} ({sub.Id} Product Id: {sub.ProductId})");
                        }

                        foreach (var addon in Participant.Addons)
                        {
                            Console.WriteLine($"-----> Addon Id: {addon.Name} ({addon.Id} Product Id: {addon.ProductId})");

                            // A subscription matches an addon when it is for the addon's product
                            // and charges a positive amount per interval. A null PaymentScheme
                            // makes the comparison false, so it is excluded.
                            var subs = addonSubscriptions.Where(c => c.ProductId == addon.ProductId && c.PaymentScheme?.PaymentAmountPerInterval > 0);

                            Console.WriteLine($"-----> {subs.Count()}");

                            if (subs is not null && subs.Any())
                            {
                                foreach (var sub in subs)
                                {
                                    // Every addon with a match is marked ongoing, even one that
                                    // already has a subscription.
                                    addon.IsOngoing = true;

                                    Console.WriteLine("-----> Setting addon to ongoing. " + addon.Name);

                                    // Only an addon with no subscription yet (0 or null) is
                                    // assigned one. After the first assignment the id is non-zero,
                                    // so later matches are not saved.
                                    if (addon.SubscriptionProductId == 0 || addon.SubscriptionProductId == null)
                                    {
                                        Console.WriteLine("-----> Setting addon to ongoing. " + addon.Name);
                                        addon.SubscriptionProductId = sub.Id;
                                        // Saves the subscription with its scheme's MaxPayments as
                                        // the payment count, then notifies the parent.
                                        await Registration.SaveAddonSubscriptionInfo(Index, addon.Id, sub.Id, sub.PaymentScheme.MaxPayments, isOngoing: true);
                                        await OnSubscriptionUpdate();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            Console.WriteLine($"-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*");
        }
        else
        {
            Console.WriteLine("******* Pricing is NULL ***********");
        }
    }


    public async Task SavePageInfoAsync()
    {
        // Saves whatever race subscription and payment count the participant holds now.
        await Registration.SaveSubscriptionInfo(Index, Participant.SubscriptionProductId, Participant.SubscriptionNumPayments);
    }


    private async Task OnSubscriptionDropdownChanged(ChangeEventArgs args)
    {
        // An option value of 0 means no subscription, and clears the selection with zero payments.
        var id = Convert.ToInt32(args.Value);

        if (id == 0)
        {
            await Registration.SaveSubscriptionInfo(Index, 0, 0);
        }
        else
        {
            var sub = _subscriptions.FirstOrDefault(c => c.Id == id);

            // A new choice starts at the scheme's MinPayments, or 2 when the scheme or its minimum
            // is null; for example a scheme with MinPayments 4 saves 4.
            Participant.SubscriptionNumPayments = sub.PaymentScheme?.MinPayments ?? 2;

            await Registration.SaveSubscriptionInfo(Index, id, Participant.SubscriptionNumPayments);
        }

        await OnSubscriptionUpdate();
    }

    private async Task OnPaymentNumDropdownChanged(ChangeEventArgs args)
    {
        var numPayments = Convert.ToInt32(args.Value);

        // Keeps the current subscription and changes only the number of payments.
        await Registration.SaveSubscriptionInfo(Index, Participant.SubscriptionProductId, numPayments);
        await OnSubscriptionUpdate();
    }

    private async Task OnAddonSubscriptionDropdownChanged(ChangeEventArgs args, int addonId)
    {

        var subId = Convert.ToInt32(args.Value);

        if (subId == 0)
        {
            // Clearing an addon's subscription saves it with id 0, count 0 and not ongoing.
            await Registration.SaveAddonSubscriptionInfo(Index, addonId, 0, 0, false);
        }
        else
        {
            var sub = _subscriptions.FirstOrDefault(c => c.Id == subId);

            Console.WriteLine($"********>> Addon Change: ID: {addonId}, Subscription Id: {args.Value}, Sub Id: {sub.Id}, Min: {sub.PaymentScheme?.MinPayments}");

            // A non-ongoing addon defaults to the scheme's MinPayments, or 2. An ongoing addon
            // gets a null count, and that null is what the save below sends.
            if (Participant.Addons.FirstOrDefault(c => c.Id == addonId).IsOngoing == false)
            {
                Participant.Addons.FirstOrDefault(c => c.Id == addonId).SubscriptionNumPayments = sub.PaymentScheme?.MinPayments ?? 2;
            }
            else
            {
                Participant.Addons.FirstOrDefault(c => c.Id == addonId).SubscriptionNumPayments = null;
            }

            // The ongoing flag is saved as false here, whatever the addon's IsOngoing value.
            await Registration.SaveAddonSubscriptionInfo(Index, addonId, subId, Participant.Addons.FirstOrDefault(c => c.Id == addonId).SubscriptionNumPayments, false);
        }

        await OnSubscriptionUpdate();
    }

    private async Task OnAddonPaymentNumDropdownChanged(ChangeEventArgs args, int addonId)
    {
        var numPayments = Convert.ToInt32(args.Value);

        // Uses the addon's current subscription id, which is 0 when none is set, so only the
        // payment count changes.
        var subId = Participant.Addons.FirstOrDefault(c => c.Id == addonId).SubscriptionProductId.GetValueOrDefault();

        await Registration.SaveAddonSubscriptionInfo(Index, addonId, subId, numPayments, false);
        await OnSubscriptionUpdate();
    }
}
