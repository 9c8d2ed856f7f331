/*
 * Shows the amount of one charge, hosts a card-entry element run by a JavaScript PaymentGateway
 * object, and submits the charge. On initialization the charge is loaded through
 * TransactionService. A charge whose transaction is already completed redirects to the completion
 * page, and an amount of zero or less is submitted at once without card entry. After the first
 * render, the script is initialized with the Stripe public key and a DotNetObjectReference, and it
 * calls back into CardState, TokenReceived and ProcessingError through that reference. The
 * _isLoading and _isBlocked flags decide whether the Process Payment button is enabled, and
 * _isLoading also drives the page lock.
 */
using AutoMapper;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Configuration;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain.Models.Transaction;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;

namespace PeldaNia.Client.Pages
{
    /// <summary>
    /// The int constraint means a URL whose segment is not an integer does not match this page.
    /// </summary>
    [Route( "/charge/{ChargeId:int}")]
    public class CheckoutCharge : ComponentBase, IDisposable
    {
        [Inject] private GtmContext Gtm { get; set; }
        [Inject] private IOptions<AppSettings> AppSettings { get; set; }
        [Inject] private TransactionContext TransactionContext { get; set; }
        [Inject] private ErrorContext ErrorContext { get; set; }
        [Inject] private IMapper Mapper { get; set; }      
        [Inject] private PageLockerService PageLocker { get; set; }
        [Inject] private TransactionService TransactionService { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Parameter] public int ChargeId { get; set; }
        /// <summary>
        /// Bound from the "conf" query string value and passed unchanged to ChargeAsync.
        /// </summary>
        [Parameter, SupplyParameterFromQuery(Name = "conf")] public bool SendEmail { get; set; }   

        /// <summary>
        /// Assigned by the component reference capture at the end of BuildRenderTree.
        /// </summary>
        private ModalDialog Modal { get; set; }

        /// <summary>
        /// True until the charge data has loaded, and again from a payment click until the gateway
        /// reports a result.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Starts true and changes only when the script reports card validity through CardState, so
        /// the button stays disabled until a card is reported valid.
        /// </summary>
        private bool _isBlocked = true;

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
            builder.AddAttribute(8, "class", "card active");
            builder.AddMarkupContent(9, "<div class=\"card-header\" id=\"heaadingCheckout\"><h2 class=\"mb-0\">Checkout</h2></div>");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "id", "collapseFour");
            builder.AddAttribute(12, "class", "collapse show");
            builder.AddAttribute(13, "aria-labelledby", "headingFour");
            builder.AddAttribute(14, "data-parent", "#accordionExample");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-md-8 py-4 px-3 mx-auto ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-body");
            builder.AddMarkupContent(19, "<h4>Secure Checkout</h4>");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card order-total mt-3 pb-3");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card-body");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "table-responsive");
            builder.AddAttribute(26, "id", "orderTotal");
            builder.OpenElement(27, "table");
            builder.AddAttribute(28, "class", "table table-small table-borderless");
            builder.OpenElement(29, "tbody");
            builder.OpenElement(30, "tr");
            builder.AddMarkupContent(31, "<td>Charge Total</td>");
            builder.OpenElement(32, "td");
            builder.AddAttribute(33, "class", "amount");
            builder.AddMarkupContent(34, "<span class=\"currency-symbol\">$</span>");
            // Before the charge loads, _chargeModel is null, so the whole expression is null and
            // the cell formats to an empty string.
            builder.AddContent(35, string.Format("{0:0.00}", _chargeModel?.Charge.ChargeAmount));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n");
            // The card-element div is the mount point that OnAfterRenderAsync passes to the script
            // as "#card-element".
            builder.AddMarkupContent(37, "<div class=\"text-box card\"><div id=\"card-element\" class=\"form-control\" style=\"background-color:#E8F0FE;border: 1px solid #fff;\"></div></div>\r\n<input type=\"hidden\" name=\"paymentIntentId\" value>");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "d-flex justify-content-center submit-button-container submit-group mt-5");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "d-flex justify-content-center");
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnProcessPayment));
            // Payment is possible only when both flags are false, meaning the card is valid and no
            // load or charge is in progress.
            builder.AddAttribute(44, "disabled", _isBlocked || _isLoading);
            builder.AddAttribute(45, "class", "btn btn-lg btn-dark btn-center");
            builder.AddContent(46, "Process Payment");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n");
            builder.OpenComponent<ModalDialog>(48);
            builder.AddAttribute(49, "OkText", "Close");
            builder.AddAttribute(50, "Options", ModalDialog.ButtonOptions.Ok);
            builder.AddAttribute(51, "IsErrorReportingEnabled", true);
            builder.AddComponentReferenceCapture(52, value => Modal = (ModalDialog)value);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await LoadPageDataAsync();
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Blazor awaits OnInitializedAsync before this method runs, so _readChargeId already
            // matches on the first pass and the charge is not read twice. A reload happens only
            // when this page instance receives a different ChargeId.
            if (ChargeId != _readChargeId)
                await ReadPageInfoAsync();      
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            
            if (firstRender)
            {
                // The anonymous object is serialized to JSON for the script call.
                var parameters = new
                {
                    PublicKey = AppSettings.Value.StripePublicKey,
                    CardDivId = "#card-element"
                };
                // ??= creates the .NET object reference once and shares it with OnProcessPayment;
                // Dispose releases it.
                await JSRuntime.InvokeVoidAsync("PaymentGateway.init", parameters, _objectReference ??= DotNetObjectReference.Create(this));
            }

            // Runs after every render, so the page lock follows _isLoading, including changes made
            // by callbacks.
            await PageLocker.SetPageLockedStateAsync(_isLoading);
        }

        private async Task LoadPageDataAsync()
        {
            try
            {
                await ReadPageInfoAsync();
                _isLoading = false;
                // A re-render is needed so the amount appears and the button can become enabled.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any exception from the read is recorded against "/charge" and shown in the
                // dialog instead of being thrown to the renderer.
                await ErrorContext.SetLastErrorAync(ex, "/charge");
                Modal.Open(ex.Message);
                _isLoading = false;
                StateHasChanged();
            }
        }

        protected async Task OnProcessPayment()
        {
            // Disables the button before the script starts, so a second click cannot request
            // another token.
            _isLoading = true;
            StateHasChanged();

            // The returned string is not used. The outcome arrives later through TokenReceived or
            // ProcessingError, and _isLoading stays true until one of them runs.
            await JSRuntime.InvokeAsync<string>("PaymentGateway.createToken", _objectReference ??= DotNetObjectReference.Create(this));
        }

        [JSInvokable]
        public async Task TokenReceived(string token)
        {
            try
            {
                var chargeResult = await TransactionService.ChargeAsync(ChargeId, token, SendEmail);

                // Loading is cleared before branching, so both the error path and the success path
                // leave the button usable.
                _isLoading = false;
                StateHasChanged();

                if (chargeResult.HasError)
                {
                    await ErrorContext.SetLastErrorAync(chargeResult.Error, "/charge");
                    await ProcessingError(chargeResult.Message);
                    return;
                }

                // Redirects only when ChargeAsync reported no error.
                Navigation.NavigateTo($"/chargecomplete/{ChargeId}");
            }
            catch (Exception ex)
            {
                await ErrorContext.SetLastErrorAync(ex, "/charge");
                await ProcessingError(ex.Message);
            }
        }

        public async Task ReadPageInfoAsync()
        {
            // Recorded before the await, so OnParametersSetAsync treats this id as read even if
            // the load then fails.
            _readChargeId = ChargeId;
            var chargeResult = await TransactionService.LoadChargeAsync(ChargeId);
            if (chargeResult.HasError)
            {
                await ErrorContext.SetLastErrorAync(chargeResult.Error, "/charge");
                Modal.Open(chargeResult.Message);
                return;
            }

            _chargeModel = chargeResult.Value;

            // A charge that has already been paid goes straight to the completion page, so it
            // cannot be charged a second time.
            if (_chargeModel.Transaction is not null && _chargeModel.Transaction.IsCompleted)
            {
                Navigation.NavigateTo($"/chargecomplete/{ChargeId}");
                return;
            }

            //---> If amount is zero then just pretend we got a token from Stripe
            if (_chargeModel.Charge?.ChargeAmount <= 0)
            {
                // For example, a ChargeAmount of 0 satisfies the test and "NA" is submitted at
                // once. If Charge is null, the lifted comparison is false and nothing is
                // submitted.
                await TokenReceived("NA");
            }
        }

        [JSInvokable]
        public async Task ProcessingError(string error)
        {
            _isLoading = false;
            StateHasChanged();
            Modal.Open(error, "Processing Error");
        }

        [JSInvokable]
        public async Task CardState(bool isValid)
        {
            _isBlocked = !isValid;
            StateHasChanged();
        }

        /// <summary>
        /// Releases the shared reference so the script can no longer call this component after it
        /// is removed.
        /// </summary>
        public void Dispose() => _objectReference?.Dispose();

        private TransactionChargeModel _chargeModel;
        /// <summary>
        /// Defaults to 0 and records the ChargeId last passed to ReadPageInfoAsync.
        /// </summary>
        private int _readChargeId;
        private DotNetObjectReference<CheckoutCharge> _objectReference;
    }
}
