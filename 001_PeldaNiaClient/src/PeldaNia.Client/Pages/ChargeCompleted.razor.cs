/*
 * Shows the receipt for a completed charge, taking the charge from the route's ChargeId, and lists
 * upcoming event days below it. On initialization the page fetches all event days through the API
 * client. It then loads the charge through TransactionService and copies the racer name, time,
 * amount, email and a zero-padded charge number into private fields that the render tree reads. A
 * zero id sends the user to "/clear", and a charge without a completed transaction sends them back
 * to its charge page. Failures are recorded in ErrorContext and shown in the ModalDialog. After
 * each render the page lock follows _isLoading, so the page stays locked until loading ends.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PeldaNia.Client.Models;
using PeldaNia.Domain.Models.Transaction;
using PeldaNia.Client.Shared;
using PeldaNia.Client.Services;
using Microsoft.Extensions.Options;
using PeldaNia.Client.Models.Configuration;
using PeldaNia.Client.Models.Gtm;
using Microsoft.JSInterop;
using PeldaNia.Domain.Models.EventDay;
using AutoMapper;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Text.Json;

namespace PeldaNia.Client.Pages
{
    [Route("/chargecomplete/{ChargeId:int}")]
    public partial class ChargeCompleted : ComponentBase
    {
        /// <summary>
        /// Bound from the {ChargeId:int} route segment, so a path whose last segment is not an
        /// integer does not reach this page.
        /// </summary>
        [Parameter]
        public int ChargeId { get; set; }
        [Inject] private GtmContext Gtm { get; set; }
        [Inject] private ApiClient Api { get; set; }
        [Inject] private IOptions<AppSettings> AppSettings { get; set; }
        [Inject] private TransactionContext TransactionContext { get; set; }
        [Inject] private ErrorContext ErrorContext { get; set; }
        [Inject] private IMapper Mapper { get; set; }
        [Inject] private PageLockerService PageLocker { get; set; }
        [Inject] private TransactionService TransactionService { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Starts true so the renders made while data is still loading lock the page;
        /// LoadPageDataAsync sets it false on both its success and failure paths.
        /// </summary>
        private bool _isLoading = true;
        private bool _isBlocked = true;
        /// <summary>
        /// Handed to EventsList; it starts as an empty list so renders made before the API call
        /// returns get an empty list rather than null.
        /// </summary>
        private List<EventDayCalendarModel> _eventModels { get; set; } = new List<EventDayCalendarModel>();

        /// <summary>
        /// These display strings start empty, so the receipt shows blank values until
        /// ReadPageInfoAsync fills them, and stays blank when that method returns early.
        /// </summary>
        private string _chargeName = "";
        private string _chargeRace = "";
        private string _chargeId = "";
        private string _chargeEmail = "";
        private TransactionChargeModel _chargeModel;
        /// <summary>
        /// Stays at default(DateTime) until a completed charge is read.
        /// </summary>
        private DateTime _chargeTime;
        private decimal _chargeAmount;

        /// <summary>
        /// Assigned only through the component reference capture in BuildRenderTree, so it is set
        /// once the page has rendered.
        /// </summary>
        private ModalDialog Modal { get; set; }

        /// <summary>
        /// Builds a receipt box, an upcoming-events box and a modal dialog; each sequence number
        /// marks a fixed position in the tree and must stay unique so that rerenders compare like
        /// with like.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container");
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "content-box mb-4");
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "container");
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "row justify-content-center");
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "col-md-8  py-5 px-3 mx-auto text-center");
                {
                    __builder.AddMarkupContent(10, "<h2 class=\"h2 text-center\">\r\n                        Thank you for your payment!\r\n                    </h2>\r\n                    ");
                    __builder.OpenElement(11, "div");
                    __builder.AddAttribute(12, "class", "mb-2");
                    {
                        __builder.OpenElement(13, "span");
                        __builder.AddAttribute(14, "style", "font-size: 20px;");
                        __builder.AddAttribute(15, "class", "font-weight-bold");
                        __builder.AddContent(16, "Charge #: ");
                        // Shows the padded string built in ReadPageInfoAsync, for example ChargeId
                        // 42 appears as "00000042".
                        __builder.AddContent(17, _chargeId);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(18, "<br>\r\n                        ");
                        __builder.OpenElement(19, "span");
                        __builder.AddAttribute(20, "style", "font-size: 16px;");
                        __builder.AddAttribute(21, "class", "mb-2");
                        __builder.AddContent(22, _chargeTime.ToLocalTime());
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(23, "\r\n\r\n                    ");
                    __builder.OpenElement(24, "div");
                    __builder.AddAttribute(25, "class", "card order-total mt-3 pb-3");
                    {
                        __builder.OpenElement(26, "div");
                        __builder.AddAttribute(27, "class", "card-body");
                        {
                            __builder.OpenElement(28, "div");
                            __builder.AddAttribute(29, "class", "table-responsive");
                            __builder.AddAttribute(30, "id", "orderTotal");
                            __builder.OpenElement(31, "table");
                            __builder.AddAttribute(32, "class", "table table-small table-borderless");
                            __builder.OpenElement(33, "tbody");
                            {
                                __builder.OpenElement(34, "tr");
                                __builder.AddAttribute(35, "style", "line-height: 16px;");
                                __builder.OpenElement(36, "td");
                                __builder.AddAttribute(37, "class", "text-left");
                                __builder.AddAttribute(38, "style", "font-size:11pt");
                                __builder.AddContent(39, "Name: ");
                                __builder.AddContent(40, _chargeName);
                                __builder.CloseElement();
                                __builder.CloseElement();
                                __builder.AddMarkupContent(41, "\r\n                                        ");
                                __builder.OpenElement(42, "tr");
                                __builder.AddAttribute(43, "style", "line-height: 16px;");
                                __builder.OpenElement(44, "td");
                                __builder.AddAttribute(45, "class", "text-left");
                                __builder.AddAttribute(46, "style", "font-size:11pt");
                                __builder.AddContent(47, "Email: ");
                                __builder.AddContent(48, _chargeEmail);
                                __builder.CloseElement();
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.AddMarkupContent(49, "\r\n\r\n                            ");
                            __builder.OpenElement(50, "div");
                            __builder.AddAttribute(51, "class", "table-responsive");
                            __builder.AddAttribute(52, "id", "orderTotal");
                            __builder.OpenElement(53, "table");
                            __builder.AddAttribute(54, "class", "table table-small table-borderless");
                            __builder.OpenElement(55, "tbody");
                            {
                                __builder.OpenElement(56, "tr");
                                __builder.AddMarkupContent(57, "<td style=\"text-align:left; font-size: 12pt;\">Amount Charged</td>\r\n                                            ");
                                __builder.OpenElement(58, "td");
                                __builder.AddAttribute(59, "class", "amount");
                                __builder.AddAttribute(60, "style", "font-size: 12pt;");
                                __builder.AddMarkupContent(61, "<span class=\"currency-symbol\">$</span>");
                                // The "0.00" format always prints two decimals, for example 12.5
                                // becomes "12.50"; the dollar sign is separate markup just before
                                // it.
                                __builder.AddContent(62, $"{_chargeAmount:0.00}");
                                __builder.CloseElement();
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(63, "\r\n                        ");
                        __builder.OpenElement(64, "p");
                        __builder.AddMarkupContent(65, "\r\n                            A confirmation email has been sent to:<br>\r\n                            ");
                        __builder.OpenElement(66, "strong");
                        // The same email field fills both the table row above and this
                        // confirmation line.
                        __builder.AddContent(67, _chargeEmail);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(68, "\r\n    \r\n    ");
                __builder.OpenElement(69, "div");
                __builder.AddAttribute(70, "class", "content-box mb-5");
                __builder.OpenElement(71, "div");
                __builder.AddAttribute(72, "class", "container");
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "row justify-content-center");
                __builder.OpenElement(75, "div");
                __builder.AddAttribute(76, "class", "col-md-8  py-5 px-3 mx-auto ");
                {
                    __builder.AddMarkupContent(77, "<h2 class=\"h2 text-center\">\r\n                        Upcoming Events\r\n                    </h2>\r\n                    ");
                    __builder.OpenComponent<EventsList>(78);
                    // LoadPageDataAsync replaces this list and then calls StateHasChanged, which
                    // is what passes the loaded event days down to EventsList.
                    __builder.AddAttribute(79, "EventModels", _eventModels);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.OpenComponent<ModalDialog>(80);
            __builder.AddAttribute(81, "OkText", "Close");
            __builder.AddAttribute(82, "Options", ModalDialog.ButtonOptions.Ok);
            // Runs when the dialog is rendered and stores the instance in Modal so the loading
            // code can call Open on it.
            __builder.AddComponentReferenceCapture(83, value => Modal = (ModalDialog)value);
            __builder.CloseComponent();
        }

        /// <summary>
        /// The data load is awaited before the base call, and the page renders while it is in
        /// progress, so the first render shows the empty fields and the locked state.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadPageDataAsync();
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            // Runs after every render, so the lock is applied while _isLoading is true and
            // released by the render that follows the end of loading.
            await PageLocker.SetPageLockedStateAsync(_isLoading);
        }

        /// <summary>
        /// Event days are fetched before the charge, so an exception from that call skips the
        /// charge lookup, and the catch block handles exceptions from either step.
        /// </summary>
        private async Task LoadPageDataAsync()
        {
            try
            {
                _eventModels = await Api.GetAllEventDaysAsync();
                await ReadPageInfoAsync();

                // Also reached when ReadPageInfoAsync has redirected or returned on a service
                // error, so the page unlocks in those cases as well.
                _isLoading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Stores the exception with the "/chargecomplete" path, shows its message in the
                // dialog, and then clears loading just as the success path does.
                await ErrorContext.SetLastErrorAync(ex, "/chargecomplete");
                Modal.Open(ex.Message);
                _isLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Fills the display fields for the receipt, or else leaves the page through a redirect or
        /// an error dialog.
        /// </summary>
        public async Task ReadPageInfoAsync()
        {
            // The int route constraint still admits 0 (for example "/chargecomplete/0"), and that
            // case goes to "/clear" without calling the service.
            if (ChargeId == 0)
            {
                System.Console.WriteLine("**>> No charge id, redirecting to Index");
                Navigation.NavigateTo("/clear");
                return;
            }

            var result = await TransactionService.LoadChargeAsync(ChargeId);
            // The service reports failure through the result instead of throwing, so the error is
            // stored from result.Error, the dialog shows result.Message, and every display field
            // stays blank.
            if (result.HasError)
            {
                await ErrorContext.SetLastErrorAync(result.Error, "/chargecomplete");
                Modal.Open(result.Message);
                return;
            }

            _chargeModel = result.Value;

            // A charge with no transaction or an unfinished one goes back to its payment page, for
            // example ChargeId 42 leads to "/charge/42", and no fields are filled.
            if (_chargeModel.Transaction == null || !_chargeModel.Transaction.IsCompleted)
            {
                Navigation.NavigateTo($"/charge/{ChargeId}");
                return;
            }
            // First and last names are joined with a single space.
            _chargeName = _chargeModel.Racer.FirstName + " " + _chargeModel.Racer.LastName;

            _chargeTime = _chargeModel.Transaction.TimestampUtc.ToLocalTime();
            _chargeAmount = _chargeModel.Charge.ChargeAmount;
            _chargeEmail = _chargeModel.Transaction.Email;
            // "D8" pads to at least eight digits, for example 42 becomes "00000042", and a longer
            // number is printed in full.
            _chargeId = $"{ChargeId:D8}";
        }
    }
}
