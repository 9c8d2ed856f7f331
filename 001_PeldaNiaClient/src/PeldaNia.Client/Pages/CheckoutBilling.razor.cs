/*
 * Runs the checkout step of a multi-step registration flow from a hand-built render tree. It shows
 * the priced order total, plus a due-today amount when subscription adjustments apply, and hosts a
 * JavaScript card-entry element that submits payment. On initialization it checks that
 * participants exist and maps the event configuration to decide which optional steps appear and
 * how they are numbered. It then prices the order, and a zero total is processed at once with no
 * card entry. After the first render it starts the JS payment gateway with a .NET object
 * reference, so the script can call back CardState, TokenReceived and ProcessingError. _isLoading
 * and _isBlocked together gate the Process Payment button, and _isLoading also drives the page
 * lock.
 */
using AutoMapper;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Configuration;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Pricing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;

namespace PeldaNia.Client.Pages
{
    [Route("/billing")]
    public class CheckoutBilling : ComponentBase, IDisposable
    {

        [Inject]
        private GtmContext Gtm { get; set; }
        [Inject]
        private IOptions<AppSettings> AppSettings { get; set; }
        [Inject]
        private ParticipantRegistrationService Registration { get; set; }
        [Inject]
        private TransactionContext TransactionContext { get; set; }
        [Inject]
        private ErrorContext ErrorContext { get; set; }
        [Inject]
        private EventContext EventContext { get; set; }
        [Inject]
        private IMapper Mapper { get; set; }
        [Inject]
        private PageLockerService PageLocker { get; set; }
        [Inject]
        private TransactionService TransactionService { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Filled in place by Mapper.Map in ReadPageInfoAsync, so it needs an instance before that
        /// call; its Config then decides which optional steps render.
        /// </summary>
        private EventModel _eventModel = new EventModel();

        /// <summary>
        /// Starts true so the payment button is disabled and the page is locked until pricing
        /// finishes or fails.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Starts true and changes only when the script reports card validity through CardState.
        /// </summary>
        private bool _isBlocked = true;
        /// <summary>
        /// Created lazily with ??= by whichever of OnAfterRenderAsync or OnProcessPayment runs
        /// first, so both calls hand the script the same reference; released in Dispose.
        /// </summary>
        private DotNetObjectReference<CheckoutBilling> _objectReference;

        private bool _enableTeams;
        private bool _enableDonations;
        private bool _enableAddons;

        /// <summary>
        /// Step numbers for the header circles, computed in ReadPageInfoAsync from which optional
        /// steps are enabled.
        /// </summary>
        private int _teamsPageNum;
        private int _donationsPageNum;
        private int _addonsPageNum;
        private int _summaryPageNum;
        private int _checkoutPageNum;
        private decimal _orderTotal;
        /// <summary>
        /// Stays 0 unless the subscription condition in LoadPageDataAsync holds; a positive value
        /// switches the totals table from one row to two.
        /// </summary>
        private decimal _subscriptionTotal = 0;

        /// <summary>
        /// Set by the component reference capture at the end of BuildRenderTree.
        /// </summary>
        private ModalDialog Modal { get; set; }

        /// <summary>
        /// Each call site uses a fixed literal sequence number, and the conditional cards keep
        /// distinct numbers, so diffing stays stable whether or not a card is present. Headers and
        /// amount rows are wrapped in regions so their inner sequence numbers can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "content-box");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "reg-flow-accordion accordion");
            builder.AddAttribute(6, "id", "accordionExample");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card");
            AddStepHeader(builder, 9, "headingOne", 1, "Event Details");
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card");
            AddStepHeader(builder, 12, "headingTwo", 2, "Participant Info");
            builder.CloseElement();

            if (_enableTeams)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "card");
                AddStepHeader(builder, 15, "headingTeams", _teamsPageNum, "Teams Info");
                builder.CloseElement();
            }

            if (_enableDonations)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "card");
                AddStepHeader(builder, 18, "headingDonations", _donationsPageNum, "Donations");
                builder.CloseElement();
            }

            if (_enableAddons)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "card");
                AddStepHeader(builder, 21, "headingAddons", _addonsPageNum, "Additional Items");
                builder.CloseElement();
            }

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card");
            builder.AddAttribute(24, "role", "button");
            // The summary card doubles as a back link to the previous step.
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/summary")));
            AddStepHeader(builder, 26, "headingSummary", _summaryPageNum, "Summary");
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "card active");
            AddStepHeader(builder, 29, "heaadingCheckout", _checkoutPageNum, "Checkout");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "id", "collapseFour");
            builder.AddAttribute(32, "class", "collapse show");
            builder.AddAttribute(33, "aria-labelledby", "headingFour");
            builder.AddAttribute(34, "data-parent", "#accordionExample");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-md-8 py-5 px-3 mx-auto ");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "card-body");
            builder.AddMarkupContent(39, "<h4>Secure Checkout</h4>");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "card order-total mt-3 pb-3");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "card-body");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "table-responsive");
            builder.AddAttribute(46, "id", "orderTotal");
            builder.OpenElement(47, "table");
            builder.AddAttribute(48, "class", "table table-small table-borderless");
            builder.OpenElement(49, "tbody");
            // With a subscription adjustment, the full total is shown smaller and the adjusted
            // amount is labelled as due today. For example, an order of 50 with 10 adjusted shows
            // 50.00 and then 10.00.
            if (_subscriptionTotal > 0)
            {
                AddAmountRow(builder, 50, "Order Total:", _orderTotal, "font-size:12pt");
                AddAmountRow(builder, 51, "Due Today", _subscriptionTotal, null);
            }
            else
            {
                AddAmountRow(builder, 52, "Order Total", _orderTotal, null);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The script mounts its card field on this div; its id must match the CardDivId passed
            // to PaymentGateway.init in OnAfterRenderAsync.
            builder.AddMarkupContent(53, "<div class=\"text-box card\"><div id=\"card-element\" class=\"form-control\" style=\"background-color:#E8F0FE;border: 1px solid #fff;\"></div></div>\r\n<input type=\"hidden\" name=\"paymentIntentId\" value>");

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "d-flex justify-content-center submit-button-container submit-group mt-5");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "d-flex justify-content-center px-3");
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "type", "submit");
            builder.AddAttribute(60, "class", "btn btn-outline-dark btn-lg");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/summary")));
            builder.AddContent(62, "Back");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "d-flex justify-content-center");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnProcessPayment));
            // Disabled until the card is valid, and again while pricing or a payment is in
            // progress.
            builder.AddAttribute(67, "disabled", _isBlocked || _isLoading);
            builder.AddAttribute(68, "class", "btn btn-lg btn-dark");
            builder.AddContent(69, "Process Payment");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // These nine closes end, innermost first, the card body, order-total card, card body,
            // column, collapse panel, active card, accordion, content box and container.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Rendered outside the container; the captured reference is what every error path uses
            // to show messages.
            builder.OpenComponent<ModalDialog>(70);
            builder.AddAttribute(71, "OkText", "Close");
            builder.AddAttribute(72, "Options", ModalDialog.ButtonOptions.Ok);
            builder.AddAttribute(73, "IsErrorReportingEnabled", true);
            builder.AddComponentReferenceCapture(74, value => Modal = (ModalDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// The region scopes the inner sequence numbers, so the same header markup can be emitted
        /// from several call sites with different outer sequences.
        /// </summary>
        private static void AddStepHeader(RenderTreeBuilder builder, int sequence, string headingId, int stepNumber, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-header");
            builder.AddAttribute(2, "id", headingId);
            builder.OpenElement(3, "h2");
            builder.AddAttribute(4, "class", "mb-0");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "tw-circle-num");
            builder.AddContent(7, stepNumber);
            builder.CloseElement();
            builder.AddContent(8, " " + title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The amount is formatted with two decimals after a literal dollar sign; for example, 12.5
        /// renders as 12.50.
        /// </summary>
        private static void AddAmountRow(RenderTreeBuilder builder, int sequence, string label, decimal amount, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "tr");
            builder.OpenElement(1, "td");
            builder.AddAttribute(2, "style", style);
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.OpenElement(4, "td");
            builder.AddAttribute(5, "style", style);
            builder.AddAttribute(6, "class", "amount");
            builder.AddMarkupContent(7, "<span class=\"currency-symbol\">$</span>");
            builder.AddContent(8, string.Format("{0:0.00}", amount));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Pricing and configuration are loaded before the base initialization completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadPageDataAsync();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// The gateway is initialized only on the first render, when the card-element div already
        /// exists in the DOM. The page lock is re-synced with _isLoading after every render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {

                var settings = new
                {
                    PublicKey = AppSettings.Value.StripePublicKey,
                    CardDivId = "#card-element"
                };

                // Passes the Stripe public key from settings and the object reference the script
                // uses to call the JSInvokable methods.
                await JSRuntime.InvokeVoidAsync("PaymentGateway.init", settings, _objectReference ??= DotNetObjectReference.Create(this));
            }

            await PageLocker.SetPageLockedStateAsync(_isLoading);
        }

        /// <summary>
        /// Checks participants, prices the order, reports analytics, and then either pays at once
        /// for a non-positive total or unlocks the page for card entry. Any exception is recorded,
        /// shown in the modal, and clears loading so the page unlocks.
        /// </summary>
        private async Task LoadPageDataAsync()
        {
            try
            {
                await ReadPageInfoAsync();
                // ReadPageInfoAsync navigates away without signalling it, so this second check is
                // what stops pricing when there are no participants.
                if (await Registration.GetTotalParticipantCountAsync() == 0)
                    return;

                var priceResult = await TransactionService.PriceAsync();
                if (priceResult.HasError)
                {
                    // On a pricing error _isLoading is left true, so the payment button stays
                    // disabled.
                    await ErrorContext.SetLastErrorAync(priceResult.Error, "/billing");
                    Modal.Open(priceResult.Message);
                    return;
                }

                // Only the first order is mapped for analytics and deliverable inspection; the
                // displayed totals come from the overall price result.
                var pricingModel = Mapper.Map<PricingOrderModel>(priceResult.Value.Orders[0]);

                await Gtm.LoadEventContainersAsync(pricingModel);
                await Gtm.TriggerPurchaseValueEventAsync("trh_checkout", pricingModel.TotalAmount);

                // A total of zero or less skips card entry. TokenReceived is called with the
                // literal "NA" and navigates to /completed on success, while _isLoading stays true
                // until it finishes.
                if (priceResult.Value.TotalAmount <= 0)
                {
                    await TokenReceived("NA");
                    return;
                }

                _orderTotal = priceResult.Value.TotalAmount;

                // Requires a deliverable with a positive adjusted amount and a positive overall
                // adjusted amount. For example, deliverable amounts [null, 10] with an overall 10
                // set _subscriptionTotal to 10.
                if (pricingModel.Deliverables.Any(c => c.SubscriptionAdjustedAmount != null) && pricingModel.Deliverables.Any(c => c.SubscriptionAdjustedAmount > 0) && priceResult.Value.SubscriptionAdjustedAmount > 0)
                {
                    _subscriptionTotal = priceResult.Value.SubscriptionAdjustedAmount.Value;
                }

                // Clearing loading here lets the button enable once CardState has also reported a
                // valid card.
                _isLoading = false;

                StateHasChanged();
            }
            catch (Exception ex)
            {
                await ErrorContext.SetLastErrorAync(ex, "/billing");
                Modal.Open(ex.Message);
                _isLoading = false;
                StateHasChanged();
            }
        }


        public async Task ReadPageInfoAsync()
        {
            if (await Registration.GetTotalParticipantCountAsync() == 0)
            {
                Console.WriteLine("**>> No participants, redirecting to Index");
                Navigation.NavigateTo("/clear");
                return;
            }

            // Maps into the existing instance rather than replacing it.
            Mapper.Map(EventContext.Current, _eventModel);

            // Each flag is false when its config section is null.
            _enableTeams = _eventModel.Config.TeamsConfig != null && _eventModel.Config.TeamsConfig.EnableTeams;
            _enableDonations = _eventModel.Config.DonationsConfig != null && _eventModel.Config.DonationsConfig.EnableDonations;
            _enableAddons = _eventModel.Config.AddonsConfig != null && _eventModel.Config.AddonsConfig.EnableAddons;

            // Each number adds CountTrue of the enabled flags up to and including that step to an
            // offset past the two fixed steps. For example, with teams off and donations and
            // addons on, donations is 3, addons 4, summary 5 and checkout 6.
            _teamsPageNum = new[] { _enableTeams }.CountTrue() + 2;
            _donationsPageNum = new[] { _enableTeams, _enableDonations }.CountTrue() + 2;
            _addonsPageNum = new[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 2;
            _summaryPageNum = new[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 3;
            _checkoutPageNum = new[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 4;
        }

        /// <summary>
        /// Loading is set and rendered before the script call, so the button disables immediately;
        /// the string returned by the script is discarded.
        /// </summary>
        protected async Task OnProcessPayment()
        {
            _isLoading = true;
            StateHasChanged();
            await JSRuntime.InvokeAsync<string>("PaymentGateway.createToken", _objectReference ??= DotNetObjectReference.Create(this));
        }

        [JSInvokable]
        public async Task TokenReceived(string token)
        {
            try
            {
                var result = await TransactionService.ProcessAsync(token);

                _isLoading = false;

                StateHasChanged();

                if (result.HasError)
                {
                    await ErrorContext.SetLastErrorAync(result.Error, "/billing");
                    await ProcessingError(result.Message);
                    return;
                }

                Navigation.NavigateTo("/completed");
            }
            catch (Exception ex)
            {
                await ErrorContext.SetLastErrorAync(ex, "/billing");
                await ProcessingError(ex.Message);
            }
        }

        [JSInvokable]
        public async Task ProcessingError(string error)
        {
            _isLoading = false;
            StateHasChanged();
            Modal.Open(error, "Processing Error");
        }

        /// <summary>
        /// Disposing the reference stops the script from invoking this component after it is gone.
        /// </summary>
        public void Dispose() => _objectReference?.Dispose();

        [JSInvokable]
        public async Task CardState(bool isValid)
        {
            _isBlocked = !isValid;
            StateHasChanged();
        }
    }
}
