/*
 * Renders and drives the additional-items (addons) step of a multi-step event registration for one
 * stored participant, chosen by index. On initialization it reads the participant count and the
 * stored registration, redirects when the event, day or addon setting does not fit, and loads the
 * event context and GTM container. It then loads the event day's addons and merges them into the
 * page model with per-addon availability, and saves the result. The hand-built render tree shows
 * the step accordion and one form row per visible addon, and every field blur saves the page model
 * again. A valid submit checks options and required items, drops rows with zero quantity, saves,
 * and navigates either to the summary or to a new participant's registration.
 */
using System.Linq.Expressions;
using AutoMapper;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Models.Pages;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Product;
using PeldaNia.Domain.Models.Registration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;


namespace PeldaNia.Client.Pages
{
    /// <summary>
    /// EventId comes from the route and must be an int; the day and participant index arrive in the
    /// query string through DayId and QueryIndex.
    /// </summary>
    [Route("/addons/{EventId:int}")]
    public class RegistrationAddons : LayoutComponentBase
    {

        #region Injects

        [Inject]
        private GtmContext Gtm { get; set; } = null!;

        /// <summary>
        /// The lock state is pushed from OnAfterRenderAsync after every render, mirroring
        /// _isLoading.
        /// </summary>
        [Inject]
        private PageLockerService PageLocker { get; set; } = null!;

        [Inject]
        private EventContext EventContext { get; set; } = null!;

        [Inject]
        private IMapper Mapper { get; set; } = null!;

        [Inject]
        private ApiClient Api { get; set; } = null!;

        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        /// <summary>
        /// Per-participant storage addressed by index; Read and Save use ParticipantIndex
        /// throughout this page.
        /// </summary>
        [Inject]
        private ParticipantRegistrationService Registration { get; set; } = null!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        #endregion Injects

        #region Properties

        /// <summary>
        /// Captured from the form render, so it stays null until the form has been rendered; the
        /// null-conditional calls skip it until then.
        /// </summary>
        private CustomValidation? _customValidation;
        /// <summary>
        /// Used to default ParticipantIndex to the last participant and as the index given to a new
        /// participant by "Register Another Runner".
        /// </summary>
        private int _totalParticipantCount = 0;
        /// <summary>
        /// Zero sends a valid submit to the summary; the "Register Another Runner" click raises it
        /// so the submit goes to a new registration; HandleInvalidSubmit resets it to 0.
        /// </summary>
        private int _submitTarget = 0;
        /// <summary>
        /// Bumped after each save and passed to ParticipantList as Signal, so that component
        /// receives a changed value whenever the stored data changes.
        /// </summary>
        private int _participantListRefreshSignal = 0;
        /// <summary>
        /// Readonly instance filled in place by Mapper.Map from EventContext.Current.
        /// </summary>
        private readonly EventModel _eventModel = new();
        /// <summary>
        /// Bound to the EditForm; holds the participant's stored registration plus the addon rows,
        /// and is what Registration.Save writes back.
        /// </summary>
        private RegistrationAddonsPageModel _pageModel = new();

        /// <summary>
        /// Addon definitions from the API, reduced to available ones; BuildAddonRow looks up
        /// display details here by Id.
        /// </summary>
        private List<AddonModel> _addonList { get; set; } = new();
        private List<ProductCategoryModel> _categoryList { get; set; } = new();
        /// <summary>
        /// True until LoadPageDataAsync finishes or fails; it drives the page lock and keeps the
        /// "no items" message hidden while loading.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// Maps category Id to the number of addons that passed the race check for this
        /// participant; the form renders one heading per entry with a positive count.
        /// </summary>
        private Dictionary<int, int> _addonCountByCategory = new Dictionary<int, int>();
        /// <summary>
        /// These three flags are copied from the page model in ReadPageInfoAsync and decide which
        /// optional step cards and Back targets appear.
        /// </summary>
        private bool _enableTeams = false;
        private bool _enableDonations = false;
        private bool _enableAddons = false;
        /// <summary>
        /// Step numbers shown in the accordion circles; ReadPageInfoAsync recomputes them from the
        /// flags.
        /// </summary>
        private int _teamsPageNum = 0;
        private int _donationsPageNum = 0;
        private int _addonsPageNum = 0;
        private int _summaryPageNum = 0;
        private int _checkoutPageNum = 0;
        private string? _firstName;
        private string? _lastName;
        /// <summary>
        /// Query suffix carrying the bypass and kiosk flags, appended to the Event Details link and
        /// to the new-participant link.
        /// </summary>
        private string? _additionalParam;
        /// <summary>
        /// Number of addons left after the availability filter; zero (once loading is done) shows
        /// the "No additional items" message.
        /// </summary>
        private int _addonCount = 0;
        private ModalDialog? Modal { get; set; }
        private ModalImage? ShowImage { get; set; }


        [Parameter]
        public int EventId { get; set; }

        [Parameter]
        [SupplyParameterFromQuery(Name = "day")]
        public string? DayId { get; set; } = null!;

        [Parameter]
        [SupplyParameterFromQuery(Name = "index")]
        public string? QueryIndex { get; set; } = null!;

        /// <summary>
        /// Index of the stored participant this page edits; set from QueryIndex or defaults to the
        /// last participant.
        /// </summary>
        public int ParticipantIndex { get; set; }

        #endregion Properties

        #region Markup

        /// <summary>
        /// Sequence numbers are fixed per call site so the renderer can match elements between
        /// renders; keep them unique and unchanged when editing. Layout order: participant list,
        /// accordion with steps 1 and 2, optional Teams and Donations cards, the active addons card
        /// with its form, disabled Summary and Checkout cards, then the two modals.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<a name=\"top\"></a>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "content-box");
            // ParticipantList builds its links from BasePath and IndexQuery, receives the refresh
            // Signal, and reports removals through OnParticipantRemovedHandler so this page can
            // shift its own index.
            builder.OpenComponent<ParticipantList>(5);
            builder.AddAttribute(6, "BasePath", "/addons");
            builder.AddAttribute(7, "IndexQuery", QueryIndex);
            builder.AddAttribute(8, "Signal", _participantListRefreshSignal);
            builder.AddAttribute(9, "OnRemovedHandler", new Action<int>(OnParticipantRemovedHandler));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "content-box");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "reg-flow-accordion accordion");
            builder.AddAttribute(15, "id", "accordionExample");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "card");
            builder.AddAttribute(18, "role", "button");
            // Only the Event Details link carries _additionalParam, so the bypass and kiosk flags
            // are kept when going back to step 1.
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => Navigation.NavigateTo($"/register/{EventId}/?day={DayId}&index={ParticipantIndex}{_additionalParam}")));
            builder.AddMarkupContent(20, "<div class=\"card-header\" id=\"headingOne\"><h2 class=\"mb-0\"><span class=\"tw-circle-num\">1</span> Event Details </h2></div>");
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "card");
            builder.AddAttribute(24, "role", "button");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                () => Navigation.NavigateTo($"/info/{EventId}?day={DayId}&index={ParticipantIndex}")));
            builder.AddMarkupContent(26, "<div class=\"card-header\" id=\"headingTwo\"><h2 class=\"mb-0\"><span class=\"tw-circle-num\">2</span> Participant Info </h2></div>");
            builder.CloseElement();

            // The Teams card appears only when teams are enabled, and its number comes from
            // _teamsPageNum.
            if (_enableTeams)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "card");
                builder.AddAttribute(29, "role", "button");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Navigation.NavigateTo($"/teams/{EventId}?day={DayId}&index={ParticipantIndex}")));
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "card-header");
                builder.AddAttribute(33, "id", "headingTeams");
                builder.OpenElement(34, "h2");
                builder.AddAttribute(35, "class", "mb-0");
                builder.OpenElement(36, "span");
                builder.AddAttribute(37, "class", "tw-circle-num");
                builder.AddContent(38, _teamsPageNum);
                builder.CloseElement();
                builder.AddMarkupContent(39, " Teams Info ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The Donations card appears only when donations are enabled; its number shifts by one
            // when Teams is also shown.
            if (_enableDonations)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card");
                builder.AddAttribute(42, "role", "button");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Navigation.NavigateTo($"/donations/{EventId}?day={DayId}&index={ParticipantIndex}")));
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "card-header");
                builder.AddAttribute(46, "id", "headingDonations");
                builder.OpenElement(47, "h2");
                builder.AddAttribute(48, "class", "mb-0");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "tw-circle-num");
                builder.AddContent(51, _donationsPageNum);
                builder.CloseElement();
                builder.AddMarkupContent(52, " Donations ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The addons card is the current step, so it is marked active and is the only card
            // without an onclick.
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "card active");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "card-header");
            builder.AddAttribute(57, "id", "headingAddons");
            builder.OpenElement(58, "h2");
            builder.AddAttribute(59, "class", "mb-0");
            builder.OpenElement(60, "span");
            builder.AddAttribute(61, "class", "tw-circle-num");
            builder.AddContent(62, _addonsPageNum);
            builder.CloseElement();
            builder.AddMarkupContent(63, " Additional Items ");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "id", "collapseTwo");
            builder.AddAttribute(67, "class", "collapse show");
            builder.AddAttribute(68, "aria-labelledby", "headingTwo");
            builder.AddAttribute(69, "data-parent", "#accordionExample");
            builder.AddMarkupContent(70, "<div class=\"alert alert-warning mt-1\"> All fields marked with <span style=\"color:#ff0000;\">*</span> are required. </div>");

            // Lists every earlier purchase above the form; each row also repeats its own purchase
            // note in BuildAddonRow.
            if (_pageModel.PurchasedAddons != null && _pageModel.PurchasedAddons.Any())
            {
                foreach (AddonRegistrationModel purchased in _pageModel.PurchasedAddons)
                {
                    builder.OpenElement(71, "div");
                    builder.AddAttribute(72, "class", "alert alert-secondary mt-1");
                    builder.AddMarkupContent(73, " You previously purchased ");
                    builder.AddContent(74, purchased.Quantity);
                    builder.AddContent(75, " x ");
                    builder.AddContent(76, purchased.Name);
                    builder.AddContent(77, " (Total: ");
                    builder.AddMarkupContent(78, "<span>$</span>");
                    builder.AddContent(79, purchased.Price);
                    builder.AddContent(80, ")");
                    builder.AddMarkupContent(81, "<span>.</span>");
                    builder.CloseElement();
                }
            }

            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "col-md-8 py-4 px-3 mx-auto ");
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "card-body");
            // Data annotations run first; OnValidSubmit gets the custom addon checks only when
            // they pass. ChildContent ignores the EditContext argument and renders BuildAddonForm.
            builder.OpenComponent<EditForm>(86);
            builder.AddAttribute(87, "Model", _pageModel);
            builder.AddAttribute(88, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleInvalidSubmit));
            builder.AddAttribute(89, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(90, "ChildContent", (RenderFragment<EditContext>)(context => BuildAddonForm));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Summary and Checkout are shown disabled with computed numbers; they are reached only
            // through submit.
            builder.OpenElement(237, "div");
            builder.AddAttribute(238, "class", "card card-disabled");
            builder.OpenElement(239, "div");
            builder.AddAttribute(240, "class", "card-header");
            builder.AddAttribute(241, "id", "headingSummary");
            builder.OpenElement(242, "h2");
            builder.AddAttribute(243, "class", "mb-0");
            builder.OpenElement(244, "span");
            builder.AddAttribute(245, "class", "tw-circle-num");
            builder.AddContent(246, _summaryPageNum);
            builder.CloseElement();
            builder.AddMarkupContent(247, " Summary ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(249, "div");
            builder.AddAttribute(250, "class", "card card-disabled");
            builder.OpenElement(251, "div");
            builder.AddAttribute(252, "class", "card-header");
            builder.AddAttribute(253, "id", "headingCheckout");
            builder.OpenElement(254, "h2");
            builder.AddAttribute(255, "class", "mb-0");
            builder.OpenElement(256, "span");
            builder.AddAttribute(257, "class", "tw-circle-num");
            builder.AddContent(258, _checkoutPageNum);
            builder.CloseElement();
            builder.AddMarkupContent(259, " Checkout ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ModalDialog>(261);
            builder.AddAttribute(262, "OkText", "Close");
            builder.AddAttribute(263, "Options", ModalDialog.ButtonOptions.Ok);
            // The reference is captured on render; LoadPageDataAsync calls Modal?.Open, so no
            // message is shown if the modal has not been captured yet.
            builder.AddComponentReferenceCapture(264, value => Modal = (ModalDialog)value);
            builder.CloseComponent();

            // Opened from the image thumbnails in BuildAddonRow to show the full picture with the
            // addon name.
            builder.OpenComponent<ModalImage>(266);
            builder.AddComponentReferenceCapture(267, value => ShowImage = (ModalImage)value);
            builder.CloseComponent();
        }

        private void BuildAddonForm(RenderTreeBuilder builder)
        {
            // Placed inside the EditForm so both validators attach to its EditContext;
            // CustomValidation shows the keyed errors built in HandleValidSubmit.
            builder.OpenComponent<DataAnnotationsValidator>(91);
            builder.CloseComponent();
            builder.OpenComponent<CustomValidation>(93);
            builder.AddComponentReferenceCapture(94, value => _customValidation = (CustomValidation)value);
            builder.CloseComponent();

            builder.OpenElement(96, "span");
            builder.AddAttribute(97, "style", "color:#ff0000;");
            builder.OpenComponent<ValidationSummary>(98);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(100, "h1");
            builder.AddAttribute(101, "class", "text-center");
            builder.OpenElement(102, "u");
            builder.AddContent(103, "Additional Items for ");
            builder.AddContent(104, _firstName);
            builder.AddContent(105, " ");
            builder.AddContent(106, _lastName);
            builder.CloseElement();
            builder.CloseElement();

            // Checking _isLoading keeps this message from showing before the addons have arrived.
            if (_addonCount == 0 && !_isLoading)
            {
                builder.AddMarkupContent(107, "<h4>No additional items currently available.</h4>");
            }

            // A category is rendered only if it has a positive count and a matching entry in
            // _categoryList; rows are limited to that category and to ShowAddon, so sold-out
            // addons are hidden while their heading can still show.
            foreach (KeyValuePair<int, int> count in _addonCountByCategory)
            {
                if (count.Value > 0
                    && _categoryList.FirstOrDefault(c => c.Id == count.Key) != null
                    && _pageModel.Addons!.Where(c => c.CategoryId == count.Key) != null)
                {
                    builder.OpenElement(108, "h4");
                    builder.AddContent(109, _categoryList.FirstOrDefault(c => c.Id == count.Key)!.Name);
                    builder.CloseElement();

                    foreach (AddonRegistrationModel addon in _pageModel.Addons!.Where(c => c.CategoryId == count.Key && c.ShowAddon))
                    {
                        BuildAddonRow(builder, addon);
                    }
                }
            }

            builder.AddMarkupContent(204, "<hr class=\"mt-4\">");

            builder.OpenElement(205, "div");
            builder.AddAttribute(206, "class", "d-flex justify-content-center submit-button-container submit-group mt-5");
            builder.OpenElement(207, "div");
            builder.AddAttribute(208, "class", "d-flex justify-content-center");
            // Back goes to the nearest enabled earlier step: Donations, else Teams, else
            // Participant Info.
            if (_enableDonations)
            {
                builder.OpenElement(209, "button");
                builder.AddAttribute(210, "type", "button");
                builder.AddAttribute(211, "class", "btn btn-outline-dark btn-lg btn-center");
                builder.AddAttribute(212, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Navigation.NavigateTo($"/donations/{_pageModel.EventId}?day={DayId}&index={ParticipantIndex}")));
                builder.AddContent(213, "Back");
                builder.CloseElement();
            }
            else if (_enableTeams)
            {
                builder.OpenElement(214, "button");
                builder.AddAttribute(215, "type", "button");
                builder.AddAttribute(216, "class", "btn btn-outline-dark btn-lg btn-center");
                builder.AddAttribute(217, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Navigation.NavigateTo($"/teams/{_pageModel.EventId}?day={DayId}&index={ParticipantIndex}")));
                builder.AddContent(218, "Back");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(219, "button");
                builder.AddAttribute(220, "type", "button");
                builder.AddAttribute(221, "class", "btn btn-outline-dark btn-lg btn-center");
                builder.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => Navigation.NavigateTo($"/info/{_pageModel.EventId}?day={DayId}&index={ParticipantIndex}")));
                builder.AddContent(223, "Back");
                builder.CloseElement();
            }
            builder.CloseElement();
            // A plain submit leaves _submitTarget at 0, so a valid submit navigates to the
            // summary.
            builder.AddMarkupContent(225, "<div class=\"d-flex justify-content-center\"><button type=\"submit\" class=\"btn btn-lg btn-dark btn-center\">Continue</button></div>");
            builder.CloseElement();

            builder.OpenElement(227, "div");
            builder.AddAttribute(228, "class", "d-flex justify-content-center submit-button-container submit-group mt-3");
            builder.OpenElement(229, "div");
            builder.AddAttribute(230, "class", "d-flex justify-content-center");
            builder.OpenElement(231, "button");
            builder.AddAttribute(232, "type", "submit");
            builder.AddAttribute(233, "class", "btn btn-outline-dark btn-lg btn-center");
            // The click handler raises _submitTarget; HandleValidSubmit reads any nonzero value as
            // a request to start a new participant.
            builder.AddAttribute(234, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => { _submitTarget++; }));
            builder.AddContent(235, "Register Another Runner");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildAddonRow(RenderTreeBuilder builder, AddonRegistrationModel addon)
        {
            // Display details come from _addonList, while the selection lives in the row model;
            // the null-forgiving lookup depends on LoadPageDataAsync removing page-model rows
            // whose Id is not in the filtered list.
            AddonModel currentAddon = _addonList.FirstOrDefault(c => c.Id == addon.Id)!;
            int? maxQuantity = currentAddon.MaxQuantity;
            // Computed at load time and used as the max for the quantity input and as the clamp
            // limit in ValidateQuantity.
            int availableQuantity = addon.AvailableQuantity;

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "input-row form-field-row");

            // Per-row note of an earlier purchase of the same addon, matched by Id.
            AddonRegistrationModel? purchased = _pageModel.PurchasedAddons?.FirstOrDefault(c => c.Id == addon.Id);
            if (purchased != null)
            {
                builder.OpenElement(112, "div");
                builder.AddAttribute(113, "class", "alert alert-secondary py-1");
                builder.AddMarkupContent(114, " You previously purchased ");
                builder.AddContent(115, purchased.Quantity);
                builder.AddMarkupContent(116, "<span>.</span>");
                builder.CloseElement();
            }

            // When FileBucketUid is set, only ProfileImageUri is used, and no image shows if it is
            // null even when Image is set. Otherwise Image is taken as a file name under the
            // event's graphics folder.
            if (currentAddon.FileBucketUid.HasValue)
            {
                if (currentAddon.ProfileImageUri != null)
                {
                    builder.OpenElement(117, "div");
                    builder.AddAttribute(118, "class", "float-start");
                    builder.AddAttribute(119, "style", "padding-right: 16px;");
                    builder.OpenElement(120, "img");
                    builder.AddAttribute(121, "src", currentAddon.ProfileImageUri);
                    builder.AddAttribute(122, "class", "img-fluid img-thumbnail");
                    builder.AddAttribute(123, "role", "button");
                    builder.AddAttribute(124, "style", "max-width: 125px; height: auto;");
                    builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => ShowImage!.Open(currentAddon.ProfileImageUri, currentAddon.Name)));
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (currentAddon.Image != null)
            {
                // For example EventId 12 and Image "cap.png" give "/graphics/addons/12/cap.png";
                // the string feeds src and the relative Uri feeds the modal.
                string imagePath = $"/graphics/addons/{EventId}/{currentAddon.Image}";
                Uri logoUri = new Uri(imagePath, UriKind.Relative);
                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "float-start");
                builder.AddAttribute(128, "style", "padding-right: 16px;");
                builder.OpenElement(129, "img");
                builder.AddAttribute(130, "src", imagePath);
                builder.AddAttribute(131, "class", "img-fluid img-thumbnail");
                builder.AddAttribute(132, "role", "button");
                builder.AddAttribute(133, "style", "max-width: 125px; height: auto;");
                builder.AddAttribute(134, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => ShowImage!.Open(logoUri, currentAddon.Name)));
                builder.CloseElement();
                builder.CloseElement();
            }

            // Required addons get a red asterisk; HandleValidSubmit enforces the requirement by
            // rejecting a zero quantity.
            if (currentAddon.IsRequired)
            {
                builder.OpenElement(135, "h5");
                builder.AddAttribute(136, "class", "pb-1");
                builder.AddContent(137, currentAddon.Name);
                builder.AddContent(138, " ");
                builder.AddMarkupContent(139, "<span style=\"color:#ff0000; \">*</span>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(140, "h5");
                builder.AddAttribute(141, "class", "pb-1");
                builder.AddContent(142, currentAddon.Name);
                builder.CloseElement();
            }

            if (!string.IsNullOrEmpty(currentAddon.SubText))
            {
                builder.OpenElement(143, "h6");
                builder.AddAttribute(144, "class", "pb-1");
                builder.AddContent(145, currentAddon.SubText);
                builder.CloseElement();
            }

            builder.OpenElement(146, "h6");
            builder.AddAttribute(147, "class", "cost");
            builder.AddMarkupContent(148, "<span>$</span>");
            builder.AddContent(149, currentAddon.Price);
            builder.CloseElement();

            if (!string.IsNullOrEmpty(currentAddon.LongDesc))
            {
                builder.OpenElement(150, "p");
                // The cast to MarkupString makes LongDesc render as HTML rather than escaped text.
                builder.AddContent(151, (MarkupString)currentAddon.LongDesc);
                builder.CloseElement();
            }

            // The options dropdown binds SelectedOption. Its disabled placeholder has value 0, and
            // HandleValidSubmit treats null or 0 as no option chosen.
            if (currentAddon.Options != null && currentAddon.Options.Count > 0)
            {
                builder.OpenElement(152, "div");
                builder.AddAttribute(153, "class", "d-flex flex-column flex-sm-row align-items-md-end justify-content-between mb-2");
                builder.OpenElement(154, "div");
                builder.AddAttribute(155, "class");
                builder.OpenElement(156, "div");
                builder.AddAttribute(157, "class");
                builder.AddMarkupContent(158, "<label for=\"selectStation\">Select an option</label>");
                builder.OpenComponent<InputSelect<int?>>(159);
                builder.AddAttribute(160, "class", "form-select");
                // ValueChanged only updates the row in memory; leaving the field triggers
                // SavePageInfoAsync, which stores the whole page model.
                builder.AddAttribute(161, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, SavePageInfoAsync));
                builder.AddAttribute(162, "Value", addon.SelectedOption);
                builder.AddAttribute(163, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => addon.SelectedOption = value));
                builder.AddAttribute(164, "ValueExpression", (Expression<Func<int?>>)(() => addon.SelectedOption));
                builder.AddAttribute(165, "ChildContent", (RenderFragment)(optionBuilder =>
                {
                    optionBuilder.AddMarkupContent(166, "<option selected value=\"0\" disabled>Select option</option>");
                    foreach (AddonOptions option in currentAddon.Options)
                    {
                        optionBuilder.OpenElement(167, "option");
                        optionBuilder.AddAttribute(168, "value", option.Id);
                        optionBuilder.AddContent(169, option.OptionName);
                        optionBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // An addon limited to one becomes a Yes/No select: Yes stores 1 and No stores 999. The
            // "Select" placeholder is shown only while Quantity is 0.
            if (maxQuantity == 1)
            {
                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "col-3");
                builder.OpenElement(172, "div");
                builder.AddAttribute(173, "class");
                builder.OpenComponent<InputSelect<int>>(174);
                builder.AddAttribute(175, "class", "form-select");
                builder.AddAttribute(176, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, SavePageInfoAsync));
                builder.AddAttribute(177, "Value", addon.Quantity);
                builder.AddAttribute(178, "ValueChanged", EventCallback.Factory.Create<int>(this, value => addon.Quantity = value));
                builder.AddAttribute(179, "ValueExpression", (Expression<Func<int>>)(() => addon.Quantity));
                builder.AddAttribute(180, "ChildContent", (RenderFragment)(optionBuilder =>
                {
                    // A nonzero Quantity means Yes or No was already picked, so the placeholder is
                    // left out and cannot be chosen again.
                    if (addon.Quantity == 0)
                    {
                        optionBuilder.AddMarkupContent(181, "<option value=\"0\" selected disabled>Select</option>");
                    }
                    optionBuilder.AddMarkupContent(182, "<option value=\"1\">Yes</option>");
                    // Storing 999 for No makes the required check see a nonzero quantity, so "No"
                    // counts as a choice; HandleValidSubmit later turns 999 into 0 and the row is
                    // dropped.
                    optionBuilder.AddMarkupContent(183, "<option value=\"999\">No</option>");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Other addons get a number input limited to 0 through the row's available
                // quantity by HTML attributes; changes go through ValidateQuantity.
                builder.OpenElement(184, "div");
                builder.AddAttribute(185, "class");
                builder.OpenElement(186, "div");
                builder.AddAttribute(187, "class", "col");
                builder.OpenElement(188, "label");
                builder.AddAttribute(189, "for", "quantity-" + addon.Id);
                builder.AddContent(190, "Quantity");
                builder.CloseElement();
                builder.OpenComponent<InputNumber<int>>(192);
                builder.AddAttribute(193, "class", "form-control");
                builder.AddAttribute(194, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, SavePageInfoAsync));
                builder.AddAttribute(195, "step", "1");
                builder.AddAttribute(196, "min", "0");
                builder.AddAttribute(197, "max", availableQuantity);
                builder.AddAttribute(198, "ValueExpression", (Expression<Func<int>>)(() => addon.Quantity));
                builder.AddAttribute(199, "Value", addon.Quantity);
                // availableQuantity and addon.Id are captured per row, so each input clamps
                // against its own limit.
                builder.AddAttribute(200, "ValueChanged", EventCallback.Factory.Create<int>(this,
                    value => ValidateQuantity(value, availableQuantity, addon.Id)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // IsValid and ValidationMessage are set by the last HandleValidSubmit run; the message
            // shows under the row that failed.
            if (!addon.IsValid)
            {
                builder.OpenElement(201, "span");
                builder.AddAttribute(202, "style", "color:#ff0000; ");
                builder.AddContent(203, addon.ValidationMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        #endregion Markup

        #region CS Methods

        /// <summary>
        /// Runs once per component instance. OnParametersSetAsync also runs afterwards and reads
        /// the page info again.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            await LoadPageDataAsync();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Locks the page after every render while _isLoading is true, and unlocks it on the first
        /// render after loading ends or fails.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            await PageLocker.SetPageLockedStateAsync(_isLoading);
        }

        /// <summary>
        /// Runs on every parameter set, including query changes that navigate back to this same
        /// page.
        /// </summary>
        protected async override Task OnParametersSetAsync()
        {
            if (EventId < 1 || string.IsNullOrEmpty(DayId) || DayId == "0")
            {
                // NavigateTo does not end the method, so ReadPageInfoAsync below still runs for
                // the current index.
                Navigation.NavigateTo("/");
            }
            await ReadPageInfoAsync();
        }

        #endregion CS Methods

        #region Razor Methods
        /// <summary>
        /// Order matters: participant count, index, stored data, redirect checks, event days, day
        /// check, event context and GTM, addon merge, categories, flags, then saving. An early
        /// return after a redirect leaves _isLoading true, so the page stays locked during
        /// navigation.
        /// </summary>
        private async Task LoadPageDataAsync()
        {
            try
            {
                _totalParticipantCount = await Registration.GetTotalParticipantCountAsync();

                // With no stored participants there is nothing to edit, so the flow restarts
                // through /clear.
                if (_totalParticipantCount == 0)                       
                {
                    Console.WriteLine($"**>> No participants, redirecting to Index");
                    Navigation.NavigateTo("/clear");
                    return;
                }

                // With no index in the query the last participant is used; for example 3
                // participants give index 2. A non-numeric QueryIndex makes Convert throw, and the
                // catch block shows the message in the modal.
                ParticipantIndex = string.IsNullOrEmpty(QueryIndex)
                    ? _totalParticipantCount - 1
                    : Convert.ToInt32(QueryIndex);

                // Must follow the index assignment because the stored record is read by
                // ParticipantIndex.
                await ReadPageInfoAsync();

                // && binds tighter than ||, so this redirects when addons are disabled, or when
                // the stored event differs from the route event and the day is missing or differs.
                // For example, stored event 5 day 2 against route event 7 with day "2" does not
                // redirect.
                if (_pageModel.EventId > 0 && _pageModel.EventId != EventId
                                           && (string.IsNullOrEmpty(DayId) || _pageModel.DayId != Convert.ToInt16(DayId))
                                           || !_pageModel.EnableAddons)
                {
                    // The redirect uses the stored event and day and passes QueryIndex as given,
                    // which may be empty.
                    Navigation.NavigateByProxyTo($"/info/{_pageModel.EventId}?day={_pageModel.DayId}&index={QueryIndex}");
                    return;
                }

                List<EventDayModel>? eventDays = await Api.GetEventDaysAsync(EventId);

                if (!eventDays.Any())
                {
                    Console.WriteLine($"---------->> No event days available for Event {EventId}");
                    Navigation.NavigateByProxyTo("/");
                    return;
                }

                List<int> eventDaysId = eventDays.Select(c => c.Id).ToList();

                // Without a day, registration restarts at the event's first day; the true argument
                // forces a full page load.
                if (string.IsNullOrEmpty(DayId))
                {
                    Console.WriteLine($"---------->> No event day passed to page.");
                    int firstDayId = eventDays.FirstOrDefault()?.Id ?? 0;
                    Navigation.NavigateTo($"/register/{EventId}?day={firstDayId}&index={ParticipantIndex}", true);
                    return;
                }

                // Convert.ToInt16 throws for non-numeric or out-of-range text, and that exception
                // ends up in the catch block.
                short dayId = Convert.ToInt16(DayId);

                if (!eventDaysId.Contains(dayId))
                {
                    Console.WriteLine($"---------->> Invalid event day passed to page.");
                    int firstDayId = eventDays.FirstOrDefault()?.Id ?? 0;
                    Navigation.NavigateTo($"/register/{EventId}?day={firstDayId}&index={ParticipantIndex}", true);
                    return;
                }

                // The event context is loaded before the GTM calls because the container is loaded
                // from EventContext.Current.
                await EventContext.LoadEventAsync(EventId, Convert.ToInt32(DayId));
                await Gtm.LoadEventContainerAsync(EventContext.Current);
                await Gtm.TriggerEventAsync("trh_add-ons");

                Mapper.Map(EventContext.Current, _eventModel);

                // Addons are requested for this event and day; the merge below runs only when the
                // list is non-empty.
                _addonList = await Api.GetAddonsAsync(EventId, Convert.ToInt32(DayId));

                if (_addonList != null && _addonList.Any())
                {
                    // Only keep valid records.
                    List<int> addonIds = _addonList.Where(c => !c.IsUnavailable).Select(c => c.Id).ToList();
                    // Both lists are reduced to addons not marked unavailable, so stored
                    // selections for addons that became unavailable are dropped.
                    _pageModel.Addons?.RemoveAll(c => !addonIds.Contains(c.Id));
                    _addonList.RemoveAll(c => !addonIds.Contains(c.Id));

                    _addonCount = _addonList.Count;

                    foreach (var addon in _addonList)
                    {
                        Console.WriteLine($"-------> Addon: {addon.Name}, Is required: {addon.IsRequired}, is Unavailable {addon.IsUnavailable}, Product Id : {addon.Product.Id}, Event Product Id : {addon.EventProductId}");
                        // An addon with a null Races list skips this block and is removed from the
                        // page model at the bottom. An empty list applies to every race; otherwise
                        // one entry must match the participant's RaceId.
                        if (addon.Races != null)
                        {
                            if (!addon.Races.Any() || addon.Races.FirstOrDefault(c => c.Race.Id == _pageModel.RaceId) != null)
                            {
                                // An existing row keeps its stored Quantity and SelectedOption and
                                // only gets fresh availability; a new addon is mapped into a fresh
                                // row.
                                AddonRegistrationModel? currentAddon = _pageModel.Addons?.FirstOrDefault(c => c.Id == addon.Id);

                                if (currentAddon == null)
                                {
                                    AddonRegistrationModel item = Mapper.Map<AddonRegistrationModel>(addon);
                                    item.IsValid = true;
                                    item.CategoryId = addon.Category!.Id;
                                    item.OptionRequired = addon.Options != null && addon.Options.Any();

                                    // Availability starts at 100. Without inventory
                                    // (AccumulatedQuantity null) the addon is shown and capped by
                                    // MaxQuantity. With inventory it is shown only while stock
                                    // remains, limited to accumulated minus sold and then
                                    // MaxQuantity. Examples: 50 accumulated, 45 sold, MaxQuantity
                                    // 10 gives 5; 50 and 50 hides it; null inventory with
                                    // MaxQuantity 250 gives 100.
                                    var maxAllowed = addon.MaxQuantity;
                                    var showProduct = false;
                                    var available = 100;
                                    if (addon.Product.AccumulatedQuantity == null)
                                    {
                                        showProduct = true;
                                        if (maxAllowed != null && maxAllowed < available)
                                        {
                                            available = (int)maxAllowed;
                                        }
                                    }
                                    else if (addon.Product.AccumulatedQuantity > 0)
                                    {
                                        var remainInventory = addon.Product.AccumulatedQuantity - addon.Product.SoldQuantity;
                                        if (remainInventory > 0)
                                        {
                                            showProduct = true;
                                            available = (int)addon.Product.AccumulatedQuantity - (int)addon.Product.SoldQuantity;
                                            if (maxAllowed != null && maxAllowed < available)
                                            {
                                                available = (int)maxAllowed;
                                            }
                                        }
                                    }

                                    item.AvailableQuantity = available;
                                    item.ShowAddon = showProduct;
                                    item.ProductId = addon.Product.Id;
                                    item.EventProductId = addon.EventProductId;

                                    _pageModel.Addons!.Add(item);
                                }
                                else
                                {
                                    // Same availability rule as for a new row, applied to the
                                    // stored row; only AvailableQuantity and ShowAddon are
                                    // updated.
                                    var maxAllowed = addon.MaxQuantity;
                                    var showProduct = false;
                                    var available = 100;
                                    if (addon.Product.AccumulatedQuantity == null)
                                    {
                                        showProduct = true;
                                        if (maxAllowed != null && maxAllowed < available)
                                        {
                                            available = (int)maxAllowed;
                                        }
                                    }
                                    else if (addon.Product.AccumulatedQuantity > 0)
                                    {
                                        var remainInventory = addon.Product.AccumulatedQuantity - addon.Product.SoldQuantity;
                                        if (remainInventory > 0)
                                        {
                                            showProduct = true;
                                            available = (int)addon.Product.AccumulatedQuantity - (int)addon.Product.SoldQuantity;
                                            if (maxAllowed != null && maxAllowed < available)
                                            {
                                                available = (int)maxAllowed;
                                            }
                                        }
                                    }

                                    _pageModel.Addons!.FirstOrDefault(c => c.Id == addon.Id)!.AvailableQuantity = available;
                                    _pageModel.Addons!.FirstOrDefault(c => c.Id == addon.Id)!.ShowAddon = showProduct;
                                }

                                // The count covers every race-matched addon, including hidden
                                // sold-out ones, so a category heading can appear with no visible
                                // rows.
                                if (!_addonCountByCategory.TryGetValue(addon.Category.Id, out int count))
                                {
                                    _addonCountByCategory[addon.Category.Id] = 1;
                                }
                                else
                                {
                                    _addonCountByCategory[addon.Category.Id]++;
                                }
                                // Skips the removal below, which is reached only when Races is
                                // null or the participant's race does not match.
                                continue;
                            }
                        }
                        _pageModel.Addons!.RemoveAll(c => c.Id == addon.Id);
                    }
                }

                // Supplies category names for the headings; a counted category Id missing here is
                // not rendered at all.
                _categoryList = await Api.GetProductCategoriesAsync();

                // For example, with both flags set the suffix is "&bypass=true&kiosk=true"; with
                // neither it is empty.
                _additionalParam = _pageModel.IsBypass ? "&bypass=true" : string.Empty;
                _additionalParam += _pageModel.IsKiosk ? "&kiosk=true" : string.Empty;

                // Cleared before saving so the render triggered below unlocks the page.
                _isLoading = false;

                await Registration.Save(ParticipantIndex, _pageModel);
                _participantListRefreshSignal++;
                StateHasChanged();
                // The second save also clears the addons-validated flag, so entering this page
                // always marks the step unvalidated until a valid submit.
                await SavePageInfoAsync();
            }
            catch (Exception e)
            {
                // Any failure in the load is shown in the modal and unlocks the page, leaving
                // whatever part of the data was already loaded.
                Modal?.Open(e.Message);
                Console.WriteLine(e);
                _isLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Maps the stored record for ParticipantIndex onto the existing _pageModel and copies the
        /// step flags from it.
        /// </summary>
        public async Task ReadPageInfoAsync()
        {
            RacerRegistrationUiModel? data = await Registration.Read<RacerRegistrationUiModel>(ParticipantIndex);

            _firstName = data.FirstName;
            _lastName = data.LastName;

            Mapper.Map(data, _pageModel);
            Mapper.Map(EventContext.Current, _eventModel);

            _enableDonations = _pageModel.EnableDonations;
            _enableTeams = _pageModel.EnableTeams;
            _enableAddons = _pageModel.EnableAddons;

            // Participant Info is step 2, so each optional step number is 2 plus CountTrue over
            // the flags up to and including its own. Summary and Checkout use CountTrue over all
            // three flags plus 3 and plus 4.
            _teamsPageNum = new bool[] { _enableTeams }.CountTrue() + 2;
            _donationsPageNum = new bool[] { _enableTeams, _enableDonations }.CountTrue() + 2;
            _addonsPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 2;
            _summaryPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 3;
            _checkoutPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 4;
        }

        /// <summary>
        /// Called on field blur and at the end of loading; each save marks the addons step
        /// unvalidated and bumps the participant list signal.
        /// </summary>
        public async Task SavePageInfoAsync()
        {
            await Registration.Save(ParticipantIndex, _pageModel);
            await Registration.SetStepAddonsValidatedAsync(ParticipantIndex, false);
            _participantListRefreshSignal++;
            StateHasChanged();
        }

        /// <summary>
        /// The step is marked validated before the custom checks; if any check fails,
        /// HandleInvalidSubmit marks it unvalidated again.
        /// </summary>
        private async void HandleValidSubmit()
        {
            await Registration.SetStepAddonsValidatedAsync(ParticipantIndex, true);
            // Clears the previous submit's errors so only this pass's messages are shown.
            _customValidation?.ClearErrors();

            var validationErrors = new Dictionary<string, List<string>>();
            foreach (var addon in _pageModel.Addons!)
            {
                addon.IsValid = true;
                addon.ValidationMessage = null;
                // An option is demanded only when a quantity is chosen; the key "OptionFor{Id}"
                // keeps it apart from the required-item key for the same addon.
                if (addon.OptionRequired && (addon.SelectedOption ?? 0) == 0 && addon.Quantity > 0)
                {
                    addon.ValidationMessage = $"Please select an option for {addon.Name}.";
                    addon.IsValid = false;
                    validationErrors.Add($"OptionFor{addon.Id}", new List<string> { addon.ValidationMessage });
                }
                // When both checks fail, this message replaces the option message on the row,
                // while both stay in the error dictionary.
                if (addon.IsRequired && addon.Quantity == 0)
                {
                    addon.ValidationMessage = $"Please make a selection for {addon.Name}.";
                    addon.IsValid = false;
                    validationErrors.Add($"{addon.Id}", new List<string> { addon.ValidationMessage });
                }
                // Turns the Yes/No "No" value back into zero. This runs even when other addons
                // fail validation, so such a row shows the Select placeholder again afterwards.
                if (addon.MaxQuantity == 1 && addon.Quantity == 999)
                {
                    addon.Quantity = 0;
                }
            }
            if (validationErrors.Any())
            {
                _customValidation?.DisplayErrors(validationErrors);
                HandleInvalidSubmit();
            }
            else
            {
                // Only chosen items are stored; for example a row answered "No" goes 999, then 0,
                // then is removed here.
                _pageModel.Addons!.RemoveAll(c => c.Quantity == 0);
                await Registration.Save(ParticipantIndex, _pageModel);

                if (_submitTarget == 0)
                {
                    Navigation.NavigateTo("/summary");
                }
                else
                {
                    // The new participant's index is the count read at load time; for example 2
                    // participants (indexes 0 and 1) give index 2.
                    Navigation.NavigateTo($"/register/{EventId}?day={DayId}&index={_totalParticipantCount}{_additionalParam}");
                }
            }
        }

        /// <summary>
        /// Resets _submitTarget so a later plain Continue goes to the summary, saves the edits, and
        /// navigates to this page's route with the current index.
        /// </summary>
        private async void HandleInvalidSubmit()
        {
            _submitTarget = 0;
            await SavePageInfoAsync();
            await Registration.SetStepAddonsValidatedAsync(ParticipantIndex, false);
            Navigation.NavigateTo($"/addons/{EventId}?day={DayId}&index={ParticipantIndex}");
        }

        /// <summary>
        /// A removal at or before the current index shifts it down by one and never below 0.
        /// Examples: current 2 with 0 removed gives 1; with 3 removed it stays 2; current 0 with 0
        /// removed gives 0.
        /// </summary>
        private void OnParticipantRemovedHandler(int index)
        {
            if (index <= ParticipantIndex)
            {
                ParticipantIndex -= 1;
            }

            if (ParticipantIndex < 0)
            {
                ParticipantIndex = 0;
            }

            Navigation.NavigateByProxyTo($"/addons/{EventId}?day={DayId}&index={ParticipantIndex}");
        }

        /// <summary>
        /// With a positive limit the value is clamped and the page re-rendered so the input shows
        /// the clamped number, e.g. limit 5 and input 8 store 5. A limit of 0 (MaxQuantity 0)
        /// stores the value unchanged. Values below 0 are not clamped here.
        /// </summary>
        internal void ValidateQuantity(int value, int available, int addonId)
        {
            if (available > 0)
            {
                _pageModel.Addons!.FirstOrDefault(c => c.Id == addonId)!.Quantity = value > available ? available : value;
                StateHasChanged();
            }
            else
            {
                _pageModel.Addons!.FirstOrDefault(c => c.Id == addonId)!.Quantity = value;
            }
        }

        #endregion Razor Methods
    }
}
