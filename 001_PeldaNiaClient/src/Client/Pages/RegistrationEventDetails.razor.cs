/*
 * Runs the first step of a race registration flow as a Blazor page. It loads an event day's
 * settings, races, categories and demographic questions, fills the form for one participant slot,
 * validates it and moves on to the info page. Route and query values choose the event, the day and
 * the participant slot. LoadPageDataAsync runs once when the component initialises, and
 * ReadPageInfoAsync runs there and on every parameter set. Two models, _pageModel for the form and
 * _regModel for the stored entry, are copied into each other with AutoMapper and saved by
 * participant index. A change of who is registering raises UpdateSelfInfo, which copies the
 * account holder's details onto self-applied participants and triggers a participant list refresh.
 */
using AutoMapper;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Models.Pages;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain;
using PeldaNia.Domain.Models.Base;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.Race;
using PeldaNia.Domain.Models.Racer;
using PeldaNia.Domain.Models.Referrals;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.ComponentModel;
using System.Net.Mail;
using PeldaNia.Domain.Models.Donations;
using PeldaNia.Domain.Models.Addons;
using PeldaNia.Domain.Models.Teams;
using PeldaNia.Domain.Models.GoFundraise;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace PeldaNia.Client.Pages
{
    public partial class RegistrationEventDetails : LayoutComponentBase
    {
        #region Inject Services
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private GtmContext Gtm { get; set; } = null!;
        [Inject] private AuthenticationStateProvider Auth { get; set; } = null!;
        [Inject] private ApiClient Api { get; set; } = null!;
        [Inject] DemographicsContext DemographicsContext { get; set; } = null!;
        [Inject] EventContext EventContext { get; set; } = null!;
        [Inject] PageLockerService PageLocker { get; set; } = null!;
        [Inject] private IMapper Mapper { get; set; } = null!;
        [Inject] NavigationManager Navigation { get; set; } = null!;
        [Inject] PersistService Persist { get; set; } = null!;
        [Inject] ParticipantRegistrationService Registration { get; set; } = null!;
        #endregion 
        
        #region Fields
        /// <summary>
        /// Filled from EventContext.Current by AutoMapper during load; its event date feeds
        /// _raceDate and the age check in CalculateAge.
        /// </summary>
        private EventModel _eventModel = new EventModel();
        /// <summary>
        /// Stored registration entry for the current slot; HandleValidSubmit and
        /// HandleInvalidSubmit save it at ParticipantIndex before the form data is saved over it.
        /// </summary>
        private RacerRegistrationUiModel _regModel = new RacerRegistrationUiModel();
        /// <summary>
        /// Set to null when no race is selected or questions are off, so every reader checks for
        /// null before touching Questions.
        /// </summary>
        private QuestionsEnvelopeModel _demographicsModel = new QuestionsEnvelopeModel();
        /// <summary>
        /// Form-bound model for the current participant; SavePageInfoAsync stamps event and feature
        /// flags onto it before each save.
        /// </summary>
        private RegistrationParticipantDetailsPageModel _pageModel = new RegistrationParticipantDetailsPageModel();
        private ParticipantRegistrationFormValues _valueModel = new ParticipantRegistrationFormValues();
        /// <summary>
        /// Race categories for the day, plus a synthetic "Other Races" entry for races with no
        /// category; loaded only when the event enables categories.
        /// </summary>
        private List<RaceCategoryModel> _categoryModels = new List<RaceCategoryModel>();
        private List<GoFundraiseCharityModel> _gfrModels = new List<GoFundraiseCharityModel>();
        /// <summary>
        /// Field key to message list, built by HandleValidSubmit and handed to CustomValidation for
        /// display; cleared at the start of each submit.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private List<RaceModel> _eventRaces = new List<RaceModel>();

        private CustomValidation? _customValidation;
        /// <summary>
        /// Assigned by component reference from the markup; HandleValidSubmit calls Validate on it,
        /// so it must be rendered before a submit.
        /// </summary>
        private DemographicsArea _estimatedFinishTime = null!;
        private DemographicsArea _additionalInfo = null!;

        private ModalDialog Modal { get; set; } = null!;
        private ModalDialog RaceInfo { get; set; } = null!;

        /// <summary>
        /// Starts true so the page locker holds the page until LoadPageDataAsync finishes or fails.
        /// </summary>
        private bool _isLoading = true;
        private bool _isOpen = true;
        /// <summary>
        /// Default notice; replaced by the configured open or closed text when the registration
        /// window check sets _isOpen to false.
        /// </summary>
        private string _messageText = "Online registration is not currently available.";
        /// <summary>
        /// Category column class and slot count; these keep their defaults unless the categories
        /// span more than one column number.
        /// </summary>
        private string _columnText = "col";
        private bool _validReferral = true;
        private bool _showQuestions = true;
        private int _columnSlots = 1;
        
        private UserGenderModel[] _genderOptions = new UserGenderModel[0];
        private StateProvinceModel[] _statesProvinces = new StateProvinceModel[0];
        private CountryCodeModel[] _countryCodes = new CountryCodeModel[0];
        

        /// <summary>
        /// Fixed HTML waiver text for the registration platform, shown on the page as markup next
        /// to the event's own waiver.
        /// </summary>
        private string PlatformWaiver = "<P><HR></P><H5><CENTER>RACEGATE REGISTRATION PLATFORM</CENTER></H5><P><CENTER><STRONG>Provided by Northwind Events Corp. (“NEC”)</STRONG></CENTER></P><P><CENTER><STRONG>User Waiver and Release of Liability</STRONG></CENTER></P><P>Thank you for using RACEGATE (“<STRONG>RaceGate</STRONG>”) registration platform. RaceGate is a registration platform (the “<STRONG>Platform</STRONG>”) operated by NORTHWIND EVENTS CORP. (“<STRONG>NEC</STRONG>”). NEC will also be referred to as the “<STRONG>Company</STRONG>”, “<STRONG>us</STRONG>”, “<STRONG>we</STRONG>” or “<STRONG>our</STRONG>”.</P><P><STRONG>General Release, Waiver and Indemnification.</STRONG> In consideration of Your use of the Platform, You on behalf of yourself and your spouse, partner, heirs, next of kin, executors, administrators, successors, assigns and personal representatives, hereby (A) forever waive, release and give up all claims, damages, costs, expenses of any kind whatsoever and agree not to sue NEC or any of its affiliates that assist with the Platform, including but not limited to, Bluefield Labs LLC, and any officer, director, employee, representative, agent, contractor or subcontractor or of any of the foregoing, with respect to any claim that may arise in connection with Your use of the Platform and agree to indemnify and hold harmless the entities or persons mentioned herein from any and all liabilities or claims made by other individuals or entities as a result of any of Your actions arising from or related to Your use of the Platform.</P><P><STRONG>Assumption of the Risk.</STRONG> You acknowledge that use of the Platform may expose Your personal information, such as name, email, phone number, address, and payment information to theft or hacking by third-parties and that You should review NEC’s Privacy Notice with respect to use of the RaceGate Platform to fully understand the extent Your personal information is shared with third-parties. We cannot guarantee Your personal information will not be compromised and shared beyond the circle of partners and affiliates that assist NEC in delivering the Platform. You hereby assume all of the risks of using the Platform. You fully understand you are forever giving up, in advance, any right to sue or make any claim against the parties identified in this User Waiver and Release of Liability, even though you do not know what or how extensive the harm you might experience, and you are voluntarily assuming the risk of such damages.</P><P><STRONG>Accepting Changes to Events Registered for Through the Platform.</STRONG> You understand that the date, time and location (including the course route) of events You register for through the Platform may be subject to change without advance notice, and that NEC is not responsible for, or liable for, any such changes. You understand the advertised date for events You register for through the Platform may be changed one or more times for any reason after you have registered and that you may not be entitled to a refund from NEC because of the date change and that you will have to look solely to the event producer.</P><P><STRONG>Race Cancellation.</STRONG> You further understand that your registration fee for any event registered for through the Platform may be nonrefundable due to the threat of or acts of God, war, terrorism, weather (such as extreme heat or cold), disaster (such as fires, or smoke from fires; and or from floods or rising water levels), earthquake, government regulation/permitting and/or for economic/financial reasons. Whether You will be entitled to a refund because cancellation will be solely on the terms and conditions of the event producer and You in no way will look to NEC or its affiliates for a refund.</P><P><STRONG>Refunds.</STRONG> You understand that refunds are not available NEC and the RaceGate platform. All proceeds used to register for events through NEC and the RaceGate platform are directly deposited into the particular event promoter’s designated bank account. From each registration, NEC only receives a small processing fee from the particular event promoter. Accordingly, You understand all requests for refunds should be directed specifically to the event promoter of the event you may seek a refund for.</P><P><STRONG>Registering for Others/Registering by Minors.</STRONG> If you are using the Platform for third parties, you represent and warrant that you have been duly authorized to act as agent on behalf of such parties in your use of the Platform. If you are a minor then the parent/guardian signing below agrees to all other terms herein on behalf of the minor.</P><P><STRONG>Miscellaneous.</STRONG> This User Waiver and Release of Liability shall be construed broadly to provide a release and waiver to the maximum extent permissible under applicable law.</P><P>You hereby certify that you have read this document, and you understand its contents.</P>";
        #endregion

        #region Route Parameters
        /// <summary>
        /// Event day id from the query string; it stays a string so it can be cleaned of a trailing
        /// fragment before Convert.ToInt32 parses it.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "day")]
        public string? DayId { get; set; }

        [Parameter]
        public int EventId { get; set; }

        /// <summary>
        /// Participant slot requested in the query; when absent, LoadPageDataAsync points
        /// ParticipantIndex at the next free slot.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "index")]
        public string? QueryIndex { get; set; }

        [Parameter]
        [SupplyParameterFromQuery(Name = "refcode")]
        public string? RefCode { get; set; }
        
        [Parameter]
        [SupplyParameterFromQuery(Name = "coupon")]
        public string? CouponCode { get; set; }
        
        [Parameter]
        [SupplyParameterFromQuery(Name = "bypass")]
        public string? Bypass { get; set; }
        
        /// <summary>
        /// The value must be exactly "true" to turn on kiosk mode; a saved IsKiosk on the page
        /// model also turns it on.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "kiosk")]
        public string? Kiosk { get; set; }

        /// <summary>
        /// Zero-based slot in the stored registration list that this page edits; every Save, Read
        /// and validation flag call uses it.
        /// </summary>
        public int ParticipantIndex { get; set; } = 0;

        /// <summary>
        /// Hash that selects an existing runner; when present, ReadPageInfoAsync loads that runner
        /// instead of reading stored state.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery(Name = "loadrunner")]
        public string? LoadRunnerHash { get; set; }

        /// <summary>
        /// One notice shown after load; a coupon code message replaces a referral code message when
        /// both are in the query.
        /// </summary>
        private string? OnLoadMessage;

        private int _totalParticipantCount = 0;
        private bool _isMultiRegistration = false;
        private bool _doesRegistrationExist = false;
        private bool _doesRegistrationExist2 = false;
        /// <summary>
        /// Null until read; a value below zero means no participant is marked as the first "me"
        /// entry.
        /// </summary>
        private int? _firstMeIndex = null;

        /// <summary>
        /// True only between load and the next SavePageInfoAsync, so the query referral code is
        /// copied onto the page model once.
        /// </summary>
        private bool _referralQueryString = default;
        private bool _enableReferrals = default;
        private bool _enableTeams = default;
        private bool _enableTeamsPassword = default;
        private bool _enableDonations  = default;
        private bool _enableMailChimp = default;
        private bool _enableAddons = default;
        private bool _enableGoFundraise = default;
        private bool _gfrRequired = default;
        private bool _isKiosk = false;
        private bool _isBypass = false;
        private bool _hidePricing = false;
        private bool _showPartDetails = false;
        private bool _showPartAddress = false;
        private bool _firstMeComplete = false;
        private string? _loadRunnerHash = default;
        private string? _loadRunnerError = default;
        /// <summary>
        /// Step numbers of the later wizard pages, which shift with the features that are turned
        /// on; computed in LoadPageDataAsync.
        /// </summary>
        private int _teamsPageNum = 0;
        private int _addonsPageNum = 0;
        private int _donationsPageNum = 0;
        private int _summaryPageNum = 0;
        private int _checkoutPageNum = 0;
        /// <summary>
        /// Counter passed to the participant list; each increment makes the list reload, so its
        /// value has no other meaning.
        /// </summary>
        private int _participantListRefreshSignal = 0;
        private string _raceDate = null!;
        private AuthenticationState? _authState;

        #endregion


        #region Lifecycle Hooks
        /// <summary>
        /// Raised synchronously by SavePageInfoAsync and OnWhoToRegisterChanged; the only
        /// subscriber is OnUpdateSelf, added in OnInitializedAsync.
        /// </summary>
        private event EventHandler? UpdateSelfInfo;
        protected override async Task OnInitializedAsync()
        {
            UpdateSelfInfo += OnUpdateSelf;
            #pragma warning disable CA1416
            // The full load runs while initialisation is awaited, so base initialisation happens
            // only after the page data, races and configuration are in place.
            await Task.Run(LoadPageDataAsync);
            #pragma warning restore CA1416
            
            await base.OnInitializedAsync();
        }
        
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
           base.OnAfterRender(firstRender);

           // Locks the page on every render while _isLoading is true and releases it on the first
           // render after loading ends.
           await PageLocker.SetPageLockedStateAsync(_isLoading);
        }
        
        protected override async Task OnParametersSetAsync()
        {
            #region Sanitize the route day and index
            // Drops anything after a '#', so "3#top" becomes "3" and later integer parsing of the
            // day and index does not fail on the fragment.
            if(!string.IsNullOrEmpty(DayId))
                DayId = DayId.Split("#")[0]; 
            
            if(!string.IsNullOrEmpty(QueryIndex))
                QueryIndex = QueryIndex.Split("#")[0]; 
            #endregion
            
            // NavigateTo does not end this method, so ReadPageInfoAsync below still runs for an
            // invalid event or day.
            if(EventId < 1 || string.IsNullOrEmpty(DayId) || DayId == "0")
            {
                Navigation.NavigateTo("/");
            }
            
            await ReadPageInfoAsync();
        }
        #endregion

        #region Lifecycle Handlers

        /// <summary>
        /// Loads everything for one event day in a fixed order: stored participant, day list and
        /// its checks, event context and tag manager, user options, day configuration flags and
        /// page numbers, the registration window, questions, races, categories, then query codes.
        /// Any exception shows its message in Modal and ends loading, so a bad index or day value
        /// surfaces as a dialog.
        /// </summary>
        private async Task LoadPageDataAsync()
        {
            try
            {
                _totalParticipantCount = await Registration.GetTotalParticipantCountAsync();
                // With no index in the query the page targets a new slot after the existing ones:
                // two stored participants give index 2, the third entry.
                ParticipantIndex = string.IsNullOrEmpty(QueryIndex) ? _totalParticipantCount : Convert.ToInt32(QueryIndex);

                await ReadPageInfoAsync();

                // Stored state belongs to another event, so the page moves to that event with the
                // same day and index instead of mixing the two.
                if(_pageModel.EventId > 0 && _pageModel.EventId != EventId)
                {
                    Navigation.NavigateByProxyTo($"/register/{_pageModel.EventId}?day={DayId}&index={QueryIndex}");
                    return;
                }
                
                #region Load/Save Event Days
                var regDays = await Api.GetEventDaysAsync(EventId);
                // An event with no days cannot be registered for, so the user is sent home.
                if(!regDays.Any())
                {
                    Console.WriteLine($"---------->> No event days available for Event {EventId}");
                    Navigation.NavigateByProxyTo("/");
                    return;
                }

                var dayIds = regDays.Select(c => c.Id).ToList();
                if(string.IsNullOrEmpty(DayId))
                {
                    Console.WriteLine("---------->> No event day passed to page.");
                    var firstDayId = regDays.FirstOrDefault()!.Id;
                    // The second argument forces a full reload, so the page starts again with the
                    // first day's id in the query.
                    Navigation.NavigateTo($"/register/{EventId}?day={firstDayId}&index={ParticipantIndex}", true);
                    return;
                }
                else
                {
                    var intDayId = Convert.ToInt32(DayId);
                    if(!dayIds.Contains(intDayId))
                    {
                        Console.WriteLine("---------->> Invalid event day passed to page.");
                        var firstDayId = regDays.FirstOrDefault()!.Id;
                        Navigation.NavigateTo($"/register/{EventId}?day={firstDayId}&index={ParticipantIndex}", true);
                        return;
                    }

                    var eventDay = regDays.FirstOrDefault(c => c.Id == intDayId);
                    // && binds tighter than ||, so bypass is on when the query says "true" or when
                    // the saved page model already carries IsBypass.
                    if(!string.IsNullOrEmpty(Bypass) && String.Equals(Bypass, "true") || _pageModel.IsBypass)
                    {
                        _isBypass = true;
                    }
                    
                    if(!string.IsNullOrEmpty(Kiosk) && String.Equals(Kiosk, "true") || _pageModel.IsKiosk)
                    {
                        _isKiosk = true;
                    }
                    
                    // A disabled day is reachable only with bypass; kiosk mode alone does not open
                    // it.
                    if(eventDay != null && eventDay.IsDisabled && !_isBypass)
                    {
                        Console.WriteLine("---------->> Disabled dayId without bypass parameter passed to page.");
                        Navigation.NavigateTo("/");
                        return;
                    }
                }
                #endregion

                // Must run before the tag manager and mapping calls below, which read
                // EventContext.Current.
                await EventContext.LoadEventAsync(EventId, Convert.ToInt32(DayId));
                
                await Gtm.LoadEventContainerAsync(EventContext.Current);
                await Gtm.TriggerEventAsync("trh_race_and_name");

                _authState = await Auth.GetAuthenticationStateAsync();

                Mapper.Map(EventContext.Current, _eventModel);
                // Full month name, day and year of the event day in UTC; saved onto the page model
                // as EventDate.
                _raceDate = $"{_eventModel.EventDate.EventDayUtc.ToString("MMMM")} {_eventModel.EventDate.EventDayUtc.Day}, {_eventModel.EventDate.EventDayUtc.Year}";
                // MailChimp updates are sent only when the event has a MailChimp config with
                // EnableMailChimp set; a missing config counts as off.
                _enableMailChimp =  _eventModel.Config.MailChimpConfig is  not null ? _eventModel.Config.MailChimpConfig.EnableMailChimp : false;

                UserOptionsModel userOptions = await Api.GetUserOptionsAsync(EventId);
                _genderOptions = userOptions.Genders.ToArray();
                _statesProvinces = userOptions.StatesProvinces.ToArray();
                _countryCodes = userOptions.CountryCodes.ToArray();

                EventConfigModel? dayConfig = await Api.GetDayConfigAsync(EventId, Convert.ToInt32(DayId));

                // With no day configuration every feature flag keeps its default of false,
                // questions stay shown and the window check is skipped.
                if(dayConfig != null )
                {
                    _hidePricing = dayConfig.HidePricing;
                    _showPartDetails = dayConfig.ParticipantDetailsSlot == ParticipantInfoLocation.Register;
                    _showPartAddress = dayConfig.ParticipantAddressSlot == ParticipantInfoLocation.Register;

                    #region Read Event Questions Config
                    var questionsConfig = dayConfig.QuestionsConfig;
                    if(questionsConfig != null)
                    {
                        _showQuestions = questionsConfig.EnableQuestions;

                        // In kiosk mode a feature that is on stays on only if its config also sets
                        // IsKiosk; the same rule repeats below for teams, donations, addons and
                        // referrals.
                        if(_isKiosk && _showQuestions)
                        {
                            _showQuestions = questionsConfig.IsKiosk;
                        }
                    }
                    #endregion

                    #region Read Event Teams Config
                    var teamsConfig = dayConfig.TeamsConfig;
                    if(teamsConfig != null)
                    {
                        _enableTeams = teamsConfig.EnableTeams;
                        _enableTeamsPassword = teamsConfig.EnablePassword;

                        if(_isKiosk && _enableTeams)
                        {
                            _enableTeams = teamsConfig.IsKiosk;
                        }
                    }
                    #endregion   

                    #region Read Event Donations Config
                    var donationsConfig = dayConfig.DonationsConfig;
                    if(donationsConfig != null)
                    {
                        _enableDonations = donationsConfig.EnableDonations;

                        if(_isKiosk && _enableDonations)
                        {
                            _enableDonations = donationsConfig.IsKiosk;
                        }
                    }
                    #endregion  

                    #region Read Event Addons Config
                    var addonsConfig = dayConfig.AddonsConfig;
                    if(addonsConfig != null)
                    {
                        _enableAddons = addonsConfig.EnableAddons;

                        if(_isKiosk && _enableAddons)
                        {
                            _enableAddons = addonsConfig.IsKiosk;
                        }
                    }
                    #endregion   
                    
                    #region Read Event Referrals Config
                    var referralsConfig = dayConfig.ReferralsConfig;
                    if(referralsConfig != null)
                    {
                        _enableReferrals = referralsConfig.EnableReferrals;

                        if(_isKiosk && _enableReferrals)
                        {
                            _enableReferrals = referralsConfig.IsKiosk;
                        }
                    }
                    #endregion     
                    
                    #region Read Event GoFundraise Config
                    var gfrConfig = dayConfig.GoFundraiseConfig;
                    if(gfrConfig != null)
                    {
                        Console.WriteLine($"---------> Enable GFR {gfrConfig.EnableGoFundraiseDropdown} <-----");
                        _enableGoFundraise = gfrConfig.EnableGoFundraiseDropdown;
                        _gfrRequired = gfrConfig.IsDropdownRequired;
                       
                        // Kiosk mode keeps the GoFundraise flag as configured but skips loading
                        // the charity list.
                        if(gfrConfig.EnableGoFundraiseDropdown && !_isKiosk)
                        {
                            await LoadGoFundraiseCharitiesAsync(gfrConfig.EventCampaignId);
                        }
                    }
                    #endregion   

                    #region  Page Numbers
                    // Each later page number is the CountTrue result over the features that come
                    // before or include it, plus a fixed offset. If CountTrue gives 2 for the
                    // summary and checkout flags, summary is page 5 and checkout page 6.
                    var teamsFlags = new bool[] {
                        _enableTeams 
                    };

                    var donationsFlags = new bool[] {
                        _enableTeams, 
                        _enableDonations
                    };

                    var addonsFlags = new bool[] {
                        _enableTeams, 
                        _enableDonations, 
                        _enableAddons
                    };

                    var summaryFlags = new bool[] {
                        _enableTeams, 
                        _enableDonations, 
                        _enableAddons
                    };

                    var checkoutFlags = new bool[] {
                        _enableTeams, 
                        _enableDonations, 
                        _enableAddons
                    };

                    _teamsPageNum = teamsFlags.CountTrue() + 2;
                    _donationsPageNum = donationsFlags.CountTrue() + 2;
                    _addonsPageNum = addonsFlags.CountTrue() + 2;
                    _summaryPageNum = summaryFlags.CountTrue() + 3;
                    _checkoutPageNum = checkoutFlags.CountTrue() + 4;
                    #endregion    

                    #region Get In First Me Complete
                    _firstMeIndex = await Registration.ReturnFirstMeIndex();
                    // A null index fails this comparison, so no read happens when no first "me"
                    // entry exists.
                    if(_firstMeIndex >= 0)
                    {
                        var firstRegModel = await Registration.Read<RacerRegistrationUiModel>(_firstMeIndex.Value);
                        // The first "me" entry counts as complete only after both step 1 and step
                        // 2 have validated; IsSelfApplied depends on this.
                        _firstMeComplete = firstRegModel.IsValidatedStep1 && firstRegModel.IsValidatedStep2;
                    }
                    #endregion

                    #region Is Event Open
                    // Before the opening time bypass does not help: the page shows the open
                    // message, or the configured text, and redirects when a redirect is set.
                    if(dayConfig.RegOpenDateUtc != null && dayConfig.RegOpenDateUtc > DateTime.UtcNow)
                    {
                        if(dayConfig.IsRedirect && dayConfig.RedirectUri != null) 
                            Navigation.NavigateTo(dayConfig.RedirectUri.ToString());

                        var officialRegOpen = dayConfig.RegOpenDateUtc.GetValueOrDefault();
                        var timeRegOpen = officialRegOpen.ToLocalTime();

                        var regOpenText = dayConfig.RegOpenText != null
                            ? dayConfig.RegOpenText
                            : $"Online registration will open at {timeRegOpen}.";

                        _isOpen = false;
                        _messageText = regOpenText;
                    }
                    else if( dayConfig.RegCloseDateUtc != null && dayConfig.RegCloseDateUtc <= DateTime.UtcNow && !_isBypass)
                    {
                        var officialRegClose = dayConfig.RegCloseDateUtc.GetValueOrDefault();
                        var timeRegClosed = officialRegClose.ToLocalTime();

                        var regClosedText = dayConfig.RegClosedText != null 
                            ? dayConfig.RegClosedText
                            : $"Online registration closed at {timeRegClosed}.";

                        _isOpen = false;
                        _messageText = regClosedText;

                        if(dayConfig.IsRedirect && dayConfig.RedirectUri != null) 
                            Navigation.NavigateTo(dayConfig.RedirectUri.ToString());
                    }
                    #endregion
                }

                #region Clear Questions and Get Demographic Questions
                // Questions load only for a stored race id above zero with questions turned on;
                // otherwise the model is null and the question area has nothing to show.
                if(_pageModel.RaceId != null && _pageModel.RaceId > 0 && _showQuestions)
                {
                    await DemographicsContext.LoadQuestionsAsync(_pageModel.RaceId.Value, Convert.ToInt32(DayId), true);
                    _demographicsModel = DemographicsContext.Current;
                }
                else
                {
                    _demographicsModel = null;
                }
                #endregion 


                // Written after the mismatch check above, so from here on the page model always
                // matches the route event and day.
                _pageModel.EventId = EventId;
                _pageModel.DayId = Convert.ToInt32(DayId);

                #region Races
                _eventRaces = await Api.GetRacesForEventDayAsync(EventId, Convert.ToInt32(DayId));
                if( _eventRaces == null || !_eventRaces.Any() )
                {
                    Console.WriteLine($"--> No races found for event/day ids: {EventId}/{DayId}.");
                }
                else
                {
                    Console.WriteLine($"--> Active races passed to client: {_eventRaces.Count}.");
                }
                
                // Logs each race's remaining-quantity settings; the loop assumes _eventRaces is
                // not null.
                foreach(var race in _eventRaces)
                {
                    Console.WriteLine($"*************>>>>> Race: {race.Name}, ?: {race.ShowQuantityRemaining}, !: {race.QuantityRemaining} <<<<<");
                }
                #endregion

                #region Categories
                if(_eventModel.Config.EnableRaceCategories)
                {
                    _categoryModels = await Api.GetCategoriesForEventDayAsync(EventId, Convert.ToInt32(DayId));
                    
                    if( _categoryModels == null || !_categoryModels.Any() )
                        {
                            Console.WriteLine($"--> No categories found for event/day ids: {EventId}/{DayId}.");
                        }
                        else
                        {
                            Console.WriteLine($"--> Active categories passed to client: {_categoryModels.Count}.");

                            foreach(var cat in _categoryModels) {
                                Console.WriteLine($"--> Cat Id: {cat.Id}, Cat Name: {cat.Name}.");
                            }

                        
                            // Only categories with a positive column take part. Columns 1 to 3
                            // give 12 / 3 = 4, so "col-md-4 col-sm-12" with three slots; when all
                            // share one column the defaults remain.
                            var columnStart = _categoryModels.Where(c => c.Column > 0).Select(c => c.Column).Min();
                            var columnStop = _categoryModels.Where(c => c.Column > 0).Select(c => c.Column).Max();

                            if(columnStart < columnStop)
                            {
                                var colNum = 12 / columnStop;
                                _columnText = $"col-md-{colNum} col-sm-12";
                                _columnSlots = _categoryModels.Where(c => c.Column > 0).Select(c => c.Column).Distinct().Count();
                            }
                            
                            Console.WriteLine($"----> {columnStart} {columnStop} {_columnText} {_columnSlots} ***");

                            // Available races with category id 0 are grouped into an extra "Other
                            // Races" category with display order 99 in column 1.
                            var races = _eventRaces.Where(c => c.CategoryId == 0 && !c.IsUnavailable).ToList();
                            if( races != null && races.Any())
                            {
                                var cat = new RaceCategoryModel() {
                                    Id = 0,
                                    Name = "Other Races",
                                    DisplayOrder = 99,
                                    EventDayId = Convert.ToInt32(DayId),
                                    EventId = EventId,
                                    Column = 1,
                                    Races = races
                                };

                                _categoryModels.Add(cat);
                            }
                        }
                    
                }
                #endregion

                if(!string.IsNullOrEmpty(RefCode))
                {
                    // The query referral code goes onto the page model now and, through
                    // _referralQueryString, once more at the next save.
                    _pageModel.ReferralCode = RefCode;
                    OnLoadMessage = "Referral code " + RefCode + " added.";
                    _referralQueryString = true;
                }

                if(!string.IsNullOrEmpty(CouponCode))
                {
                    // The coupon is stored in the registration service right away instead of on
                    // this participant's page model.
                    await Registration.AddCouponCode(CouponCode);
                    OnLoadMessage = "Discount code " + CouponCode + " added.";
                }

                _isLoading = false;
                StateHasChanged();
            }
            catch(Exception ex)
            {
                Modal.Open(ex.Message);
                _isLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Keeps the current charity list when the service returns null or an empty list.
        /// </summary>
        public async Task LoadGoFundraiseCharitiesAsync(string id)
        {
            var charities = await Api.GetGoFundraiseEventCharitiesAync(id);
            if(charities != null && charities.Any())
            {
                _gfrModels = charities!;
            }
        }
        
        /// <summary>
        /// Clears the flag that records a found existing registration, so a change to the entered
        /// details drops that state.
        /// </summary>
        public async Task OnRegInfoChangeAsync()
        {
            _doesRegistrationExist = false;
        }
        
 
        /// <summary>
        /// Copies event identity and feature flags onto the page model, saves it at
        /// ParticipantIndex and marks step 1 as not validated. Every save therefore needs a later
        /// successful submit to set the flag again. It then raises UpdateSelfInfo so self-applied
        /// participants pick up the change.
        /// </summary>
        public async Task SavePageInfoAsync()
        {
            _pageModel.EventName = _eventModel.Name;
            _pageModel.EventDate = _raceDate;
            _pageModel.EventId = _eventModel.Id;
            // The day id comes from the mapped event model's date, not from the route value.
            _pageModel.DayId = _eventModel.EventDate.Id;
            
            _pageModel.EnableTeams = _enableTeams;
            _pageModel.EnableTeamsPassword = _enableTeamsPassword;
            _pageModel.EnableDonations = _enableDonations;
            _pageModel.EnableAddons = _enableAddons;
            _pageModel.EnableReferrals = _enableReferrals;
            _pageModel.IsKiosk = _isKiosk;
            _pageModel.ShowQuestions = _showQuestions;
            
            _pageModel.EnableGoFundraise = _enableGoFundraise;
            _pageModel.GoFundraiseRequired = _gfrRequired;
            _pageModel.GoFundraiseCharities = _gfrModels;

            if(_referralQueryString)
            {
                _pageModel.ReferralCode = RefCode;
                _referralQueryString = false;
            }
            
            // Only the literal query value "true" sets IsBypass here; once saved it stays set for
            // later loads of this participant.
            if(string.Equals(Bypass, "true"))
            {
                _pageModel.IsBypass = true;
            }

            Console.WriteLine($"******************** who radio: {_pageModel.WhoRadio}");
            Console.WriteLine($"******************** IsSelfApplied: {_pageModel.IsSelfApplied}");
            
            await Registration.Save(ParticipantIndex, _pageModel);
            await Registration.SetStep1ValidatedAsync(ParticipantIndex, false);
            
            // Throws if no handler is attached; OnInitializedAsync attaches OnUpdateSelf before
            // any save can happen.
            UpdateSelfInfo!(this, EventArgs.Empty);
        }

        /// <summary>
        /// Async void event handler: callers do not wait for it. When the current participant is
        /// the account holder and not a copy, it pushes the email and any non-empty names onto
        /// every self-applied entry and saves each one at its own index.
        /// </summary>
        private async void OnUpdateSelf(object? sender, EventArgs args)
        {
            Console.WriteLine($"-------------------------- OnUpdateSelf");

            if(_pageModel.IsMe() && !_pageModel.IsSelfApplied)
            {
                var regs = await Registration.ReadAll();

                for(var i = 0; i < regs.Participants.Count; i++)
                {
                    var model = regs.Participants[i];
                    if(model.IsSelfApplied)
                    {
                        Console.WriteLine($"-------------------------- IsSelfApplied");
                        model.UserEmail = _pageModel.UserEmail;
                        model.FirstName = string.IsNullOrEmpty(_pageModel.FirstName) ? model.FirstName : _pageModel.FirstName;
                        model.LastName = string.IsNullOrEmpty(_pageModel.LastName) ? model.LastName : _pageModel.LastName;
                        // _regModel ends up as the last self-applied entry found; a Key is
                        // assigned below if that entry has none.
                        _regModel = model;
                        await Registration.Save(i, model);
                    }
                }
                

                if(String.IsNullOrEmpty(_regModel.Key))
                {
                   _regModel.Key = $"{Guid.NewGuid()}";
                }
            }
            
            // Incrementing the counter is the signal for the participant list to reload the saved
            // entries.
            _participantListRefreshSignal += 1;
            StateHasChanged();
        }
        
        /// <summary>
        /// Starts a registration from a runner hash. It clears all stored registrations and the
        /// event and question caches, resets the slot and count to zero, then maps the runner onto
        /// both models.
        /// </summary>
        public async Task LoadRunnerAsync(string hashedId)
        {
            await Registration.ClearAsync();
            await EventContext.ClearCacheAsync();
            await DemographicsContext.ClearCacheAsync();

            // A loaded runner always takes slot 0 of a new list.
            if(_totalParticipantCount > 0 || ParticipantIndex > 0)
            {
                ParticipantIndex = 0;
                _totalParticipantCount = 0;
            }

            var runner = await Api.GetRacerRegistrationModelAsync(EventId, Convert.ToInt32(DayId), hashedId);
            if(runner != null) {

                var ui = Mapper.Map<RacerRegistrationUiModel>(runner);

                Mapper.Map(ui, _regModel);
                Mapper.Map(ui, _pageModel);
                _pageModel.UserEmail = runner.ParticipantEmail;

                // Maps RegisterFor to the radio labels: Minor to "A minor", OtherAdult to "Another
                // adult", and every other value to "Me".
                if(runner.RegisterFor == RegistrationFor.Minor) {
                	_pageModel.WhoRadio = "A minor";
                } else if(runner.RegisterFor == RegistrationFor.OtherAdult) {
                    _pageModel.WhoRadio = "Another adult";
                } else {
                    _pageModel.WhoRadio = "Me";
                }

                // Charities and addons replace the mapped values only when the runner has at least
                // one; otherwise the mapper's values stay.
                if(runner.Charities != null && runner.Charities.Any()) {
                    _regModel.Charities = runner.Charities;
                }

                if(runner.Addons != null && runner.Addons.Any()) {
                    _regModel.Addons = runner.Addons;
                }

                OnLoadMessage = "Runner information successfully loaded.";
                StateHasChanged();
            }
            else {
                _loadRunnerError = "Runner information could not be loaded.";
                Console.WriteLine("---> " + _loadRunnerError + " ***");
            }
        }

        /// <summary>
        /// Fills both models for the current slot, from a runner hash when one is given and from
        /// stored state otherwise, then sets country code defaults.
        /// </summary>
        public async Task ReadPageInfoAsync()
        {
            if(!string.IsNullOrEmpty(LoadRunnerHash))
            {
                await LoadRunnerAsync(LoadRunnerHash);
            }
            else
            {
                var ui = await Registration.Read<RacerRegistrationUiModel>(ParticipantIndex);
                Mapper.Map(ui, _regModel);
                Mapper.Map(ui, _pageModel);

                // Slots after the first share the account email of participant 0, so every entry
                // in a multi-registration uses one account email.
                if(ParticipantIndex > 0)
                {
                    _isMultiRegistration = true;
                    var regs = await Registration.ReadAll();
                    var participant = await Registration.Read<RacerRegistrationUiModel>(0);
                    _pageModel.UserEmail = participant.UserEmail;
                }
                else
                {
                    _isMultiRegistration = false;
                }
            }
            
            // Missing phone and address country values default to id 1 with code "1" and "US", so
            // the dropdowns always have a selection.
            _pageModel.MobilePhoneCountryCodeId = !_pageModel.MobilePhoneCountryCodeId.HasValue ? 1 : _pageModel.MobilePhoneCountryCodeId;
            _pageModel.MobilePhoneCountryCode = _pageModel.MobilePhoneCountryCode == null ? "1" : _pageModel.MobilePhoneCountryCode;

            _pageModel.CountryCodeId = !_pageModel.CountryCodeId.HasValue ? 1 : _pageModel.CountryCodeId;
            _pageModel.CountryCode = _pageModel.CountryCode == null ? "US" : _pageModel.CountryCode;
        }
    
        /// <summary>
        /// Handles a race pick. A race that is not in the loaded list clears the event cache and
        /// forces a full reload of the same slot. Otherwise it copies race data onto the page
        /// model, clears the waiver initials so they must be entered again for the new race, and
        /// reloads the race's questions while keeping answers that may carry over.
        /// </summary>
        private async void OnRaceChanged(ChangeEventArgs args)
        {
            _pageModel.EventName = _eventModel.Name;
            _pageModel.EventDate = _raceDate;
            _pageModel.EventId = _eventModel.Id;

            var race = _eventRaces?.FirstOrDefault(c => c.Id == Convert.ToInt32(args.Value));
            
            if(race == null)
            {
                Console.WriteLine("-> Race does not exist in cache. Clearing and restarting registration.");
                await EventContext.ClearCacheAsync();
                Navigation.NavigateTo($"/register/{_pageModel.EventId}?day={DayId}&index={ParticipantIndex}", true);
                return;
            }

            _pageModel.EventProductId = race.EventProductId;

            _pageModel.SignedWaiverInitials = "";
           
            _doesRegistrationExist = false;

            if(race != null)
            {
                _pageModel.RaceId = race.Id;
                _pageModel.SelectedDistance = race.Name;
                _pageModel.RaceMinAge = race.MinAge;
                _pageModel.RaceMaxAge = race.MaxAge;
                _pageModel.RacePrice = race.Price;
                _pageModel.RaceFees = race.Fees;
                _pageModel.EventProductId = race.EventProductId;
            }

            // Ids of the previous race's questions that are not marked ResetOnChange; null when no
            // questions were loaded.
            var savedQuestionIds = _demographicsModel != null ? _demographicsModel.Questions.Where(c => !c.ResetOnChange ).Select(c => c.Id).ToList() : null;
            
            // If loading fails the previous question model stays in place, and the answer filter
            // below runs against it.
            if(_pageModel.RaceId.HasValue && await DemographicsContext.LoadQuestionsAsync(_pageModel.RaceId.Value, Convert.ToInt32(DayId), true))
            {
                _demographicsModel = DemographicsContext.Current;
            }

            // An answer survives only if its question was kept and is also asked for the new race.
            // With old questions 5 (kept) and 6 (reset) and new questions 5 and 7, only the answer
            // for 5 remains.
            if(savedQuestionIds is not null && _demographicsModel is not null && _demographicsModel.Questions is not null && savedQuestionIds.Any() && _demographicsModel.Questions.Any())
            {
                var activeQuestionIds = _demographicsModel.Questions.Select(c => c.Id).ToList();
                var currentResponses = _pageModel.DemographicResponses.Where(c => savedQuestionIds.Contains(c.QuestionId) && activeQuestionIds.Contains(c.QuestionId)).ToList();
                _pageModel.DemographicResponses = currentResponses;
            }
            else
            {
                _pageModel.DemographicResponses = new List<QuestionAnswerResponseModel>();
            }

            // A slot that is already stored loses its step 1 and step 2 validation, since the race
            // change can change prices, questions and age limits.
            if(ParticipantIndex < (await Registration.ReadAll()).Participants.Count())
            {
                await Registration.SetStep1ValidatedAsync(ParticipantIndex, false);
                await Registration.SetStep2ValidatedAsync(ParticipantIndex, false);
                _regModel.IsValidatedStep2 = false;
            }

            var raceDesc = _eventRaces?.FirstOrDefault(c => c.Id == race!.Id);
            // Race details open in a dialog only for races set to ShowOnSelect that have non-empty
            // info text.
            if(raceDesc != null && raceDesc.ShowDetails == RaceCategoryInfoType.ShowOnSelect && !string.IsNullOrEmpty(raceDesc.RaceInfo))
            {
                RaceInfo.Open(raceDesc.RaceInfo);
            }
            
            _participantListRefreshSignal += 1;
            _customValidation?.ClearErrors();
            StateHasChanged();
        }

        /// <summary>
        /// Async void handler for the "who is registering" radio. It clears the participant email
        /// and the waiver initials, records the choice, then applies the first "me" entry's details
        /// and raises UpdateSelfInfo.
        /// </summary>
        private async void OnWhoToRegisterChanged(ChangeEventArgs args)
        {
            _pageModel.ParticipantEmail = null; // reset self-info
            _pageModel.WhoRadio = args.Value!.ToString()!;
            _pageModel.SignedWaiverInitials = "";

            #pragma warning disable CA1416
            await Task.Run(async () =>
            #pragma warning restore CA1416
            {
                // The service returns the index of the first "me" entry, which ApplySelfInfoAsync
                // uses as the source of the self details.
                var index = await Registration.ApplySelfInfoAsync();
            
                await ApplySelfInfoAsync(index);
            
                UpdateSelfInfo!(this, EventArgs.Empty);
            
                StateHasChanged();
            });
        }


        /// <summary>
        /// Rebuilds the page and stored models for the current slot from the first "me" entry at
        /// firstMeIndex. A negative index does nothing. Race, radio choice and answers come from
        /// the page model, or from the stored slot when the page value is empty and the slot
        /// exists.
        /// </summary>
        public async Task ApplySelfInfoAsync(int firstMeIndex)
        {
            if(firstMeIndex < 0)
            {
                return;
            }

            var model = await Registration.ReadAll();
            var firstMe = model.Participants[firstMeIndex];
            _totalParticipantCount = model.Participants.Count;

            var whoRadio = string.IsNullOrEmpty(_pageModel.WhoRadio) && ParticipantIndex < _totalParticipantCount ? model!.Participants[ParticipantIndex].WhoRadio : _pageModel.WhoRadio;
            var selectedDistance = string.IsNullOrEmpty(_pageModel.SelectedDistance) && ParticipantIndex < _totalParticipantCount ? model!.Participants[ParticipantIndex].SelectedDistance : _pageModel.SelectedDistance;
            var raceId = _pageModel.RaceId == null && ParticipantIndex < _totalParticipantCount ? model!.Participants[ParticipantIndex].RaceId : _pageModel.RaceId;
            // Answers come from the stored slot whenever it exists, even when the page holds newer
            // ones; for a new slot the page answers are used.
            var demoQuestions = ParticipantIndex < _totalParticipantCount ? model!.Participants[ParticipantIndex].DemographicResponses : _pageModel.DemographicResponses;
            var enableTeams = _pageModel.EnableTeams;
            var enableDonations = _pageModel.EnableDonations;
            var enableAddons = _pageModel.EnableAddons;
            var teamPassword = _pageModel.EnableTeamsPassword;

            Console.WriteLine($"******************** firstMeIndex: {firstMeIndex}");
            Console.WriteLine($"******************** whio: {whoRadio}");
            Console.WriteLine($"--------------> PartIndex: {ParticipantIndex}, _totalParticipantCount: {_totalParticipantCount}");

            // The first radio option copies the first "me" entry but resets everything specific to
            // that entry: waiver, team, validation flags, subscription, GoFundraise choice,
            // charities and addons. The race choice and answers of this slot are kept.
            if(whoRadio == ParticipantRegistrationFormValues.WhoToRegister[0])
            {
                var newModel = Mapper.Map<RacerRegistrationUiModel>(firstMe);
                
                // A referral code from the first entry is dropped when that entry belongs to
                // another event.
                if(newModel.EventId != EventId)
                {
                    newModel.ReferralCode = "";
                }
                
                newModel.RaceId = raceId ?? 0;
                newModel.SelectedDistance = selectedDistance;
                newModel.DemographicResponses = demoQuestions;
                newModel.EventId = _pageModel.EventId;
                newModel.EventName = _pageModel.EventName;
                newModel.IsFirstMe = ParticipantIndex == firstMeIndex;
                // Any slot other than the first "me" slot is marked as a self-applied copy, which
                // OnUpdateSelf later keeps in sync.
                newModel.IsSelfApplied = !newModel.IsFirstMe && ParticipantIndex != firstMeIndex;
                newModel.Key = $"{Guid.NewGuid()}";
                newModel.SignedWaiverInitials = "";
                newModel.TeamId = newModel.CreatedTeamEventId = newModel.CreatedTeamCategoryId = newModel.TeamsActionIndex = 0;
                newModel.TeamName = newModel.CreatedTeamCategoryName = newModel.CreatedTeamName = newModel.CreatedTeamPassword = "";
                newModel.IsValidatedStep1 = false;
                newModel.IsValidatedStep2 = false;
                newModel.IsValidatedTeams = false;
                newModel.IsValidatedDonations = false;
                newModel.IsValidatedAddons = false;
                newModel.EnableTeams = enableTeams;
                newModel.EnableDonations = enableDonations;
                newModel.EnableAddons = enableAddons;
                newModel.EnableTeamsPassword = teamPassword;
                newModel.SubscriptionNumPayments = 0;
                newModel.SubscriptionProductId = 0;
                newModel.GoFundraiseCharityId = null;
                newModel.GoFundraiseCharityName = null;
                newModel.Charities?.Clear();
                newModel.Addons?.Clear();

                // Price, fees and product id are taken again from the loaded race list; a race
                // that is not found leaves all three null.
                if(raceId.HasValue)
                {
                    var race = _eventRaces?.FirstOrDefault(c => c.Id == raceId);
                    newModel.RacePrice = race?.Price;
                    newModel.RaceFees = race?.Fees;
                    newModel.EventProductId = race?.EventProductId;
                }

                Mapper.Map(newModel, _pageModel);
                Mapper.Map(newModel, _regModel);
            }
            else if(ParticipantIndex < _totalParticipantCount)
            {
                Mapper.Map(model.Participants[ParticipantIndex], _pageModel);
                _pageModel.WhoRadio = whoRadio;
                _pageModel.FirstName = _pageModel.LastName = "";
                _pageModel.IsSelfApplied = false;
                _pageModel.SignedWaiverInitials = "";

                var regModel = new RacerRegistrationUiModel() { Key = $"{Guid.NewGuid()}" };
                Mapper.Map(_pageModel, regModel);
            }
            else
            {
                // For a new slot with any other choice, _regModel is overwritten from a fresh
                // model with a new Key and the names are blanked.
                var newModel = new RacerRegistrationUiModel() { Key = $"{Guid.NewGuid()}" };
                Mapper.Map(newModel, _regModel);
                _pageModel.IsSelfApplied = false;
                _pageModel.FirstName = _pageModel.LastName = "";
            }
        }

        /// <summary>
        /// Async void submit handler. It saves both models first, so input is kept even when
        /// validation fails, then collects field errors. The checks run in a fixed order: the two
        /// demographic areas, field errors, the referral code, then the registration check. Only
        /// when all pass does it mark step 1 validated and move to the info page.
        /// </summary>
        private async void HandleValidSubmit()
        {
            _errors.Clear();
            _customValidation?.ClearErrors();
            
            _regModel ??= new RacerRegistrationUiModel() { Key = $"{Guid.NewGuid()}" };
            await Registration.Save(ParticipantIndex, _regModel);

            await SavePageInfoAsync();

			// The waiver error is added only when a race is selected, so a missing race reports
			// the race error alone.
			if(_pageModel.RaceId == null || _pageModel.RaceId <= 0) {
                _errors.Add("RaceId", new List<string>() { "Please select your race distance." });
            }
            else if(string.IsNullOrEmpty(_pageModel.SignedWaiverInitials))
            {
                _errors.Add("SignedWaiverInitials", new List<string>() { "You must acknowledge understanding of the event waiver." });
            }
            
            if(string.IsNullOrEmpty(_pageModel.UserEmail))
            {
                _errors.Add("UserEmail", new List<string>() { "Email address is required." });
            }
            
            if(string.IsNullOrEmpty(_pageModel.FirstName))
            {
                _errors.Add("FirstName", new List<string>() { "Participant first name is required." });
            }

            if(string.IsNullOrEmpty(_pageModel.LastName))
            {
                _errors.Add("LastName", new List<string>() { "Participant last name is required." });
            }
            
            if(_pageModel.WhoRadio == null)
            {
                _errors.Add("WhoRadio", new List<string>() { "You must select who is registering for the race." });
            }
            
            // Only "Another adult" requires a separate participant email, and that email must pass
            // IsValidEmail.
            if(_pageModel.WhoRadio == "Another adult") 
            {
                if(string.IsNullOrEmpty(_pageModel.ParticipantEmail)) 
                    _errors.Add("ParticipantEmail", new List<string>() { "Participant email is mandatory when not registering yourself." });
                else if(!IsValidEmail(_pageModel.ParticipantEmail)) 
                    _errors.Add("ParticipantEmail", new List<string>() { "Please enter a valid Participant Email address." });
            }
            
            // Address and detail fields are required only when the day config places them on this
            // page.
            if(_showPartAddress)
            {
                if(string.IsNullOrEmpty(_pageModel.Street1))
                    _errors.Add("Street1", new List<string>() { "Street address is required." });
                
                if(string.IsNullOrEmpty(_pageModel.City))
                    _errors.Add("City", new List<string>() { "City is required." });
                
                if(string.IsNullOrEmpty(_pageModel.State))
                    _errors.Add("State", new List<string>() { "State is required." });
                
                if(string.IsNullOrEmpty(_pageModel.Zip))
                    _errors.Add("Zip", new List<string>() { "Zipcode is required." });

                if(string.IsNullOrEmpty(_pageModel.CountryCode))
                    _errors.Add("CountryCode", new List<string>() { "Address country code is required." });
            }

            if(_showPartDetails)
            {
                if(_pageModel.Gender == null || _pageModel.Gender == 0)
                    _errors.Add("Gender", new List<string>() { "Gender is required." });

                
                if(string.IsNullOrEmpty(_pageModel.DOBYear))
                    _errors.Add("DOBYear", new List<string>() { "Birth year is required." });
                
                if(string.IsNullOrEmpty(_pageModel.DOBMonth))
                    _errors.Add("DOBMonth", new List<string>() { "Birth month is required." });
                
                if(string.IsNullOrEmpty(_pageModel.DOBDay))
                    _errors.Add("DOBDay", new List<string>() { "Birth date is required." });
                
                if(string.IsNullOrEmpty(_pageModel.MobilePhoneCountryCode))
                    _errors.Add("MobilePhoneCountryCode", new List<string>() { "Mobile phone country code is required." });

                // Phone length counts every character typed; 8 to 14 characters pass, so a
                // 7-character entry is too short and a 15-character one too long.
                if(string.IsNullOrEmpty(_pageModel.MobilePhoneNumber))
                {
                    _errors.Add("MobilePhoneNumber", new List<string>() { "Mobile phone number is required." });
                }
                else if(_pageModel.MobilePhoneNumber.Length > 14)
                {
                    _errors.Add("MobilePhoneNumber", new List<string>() { "Mobile phone number is too long." });
                }
                else if(_pageModel.MobilePhoneNumber.Length < 8)
                {
                    _errors.Add("MobilePhoneNumber", new List<string>() { "Mobile phone number is too short." });
                }
            }
   
            // One specific staff address is refused; the participant email check runs only when
            // the account email did not match.
            if(_pageModel.UserEmail == "sam.tester@company.example") 
            {
                _errors.Add("UserEmail", new List<string>() { "Hi, Sam. Please use an email other than your staff account." });
            }
            else if(_pageModel.ParticipantEmail == "sam.tester@company.example") 
            {
                _errors.Add("ParticipantEmail", new List<string>() { "Hi, Sam. Please use an email other than your staff account." });
            }

            // The question areas validate themselves against _customValidation; the first failing
            // check ends the chain, so later checks do not run.
            if(!_additionalInfo.Validate(_customValidation))
            {
                HandleInvalidSubmit();
            }
            else if(!_estimatedFinishTime.Validate(_customValidation))
            {
                HandleInvalidSubmit();
            }
            else if(_errors.Any())
            {
                HandleInvalidSubmit();
            }
            else if(!await ValidateReferralCode())
            {
                StateHasChanged();
            }
            else if(!await ValidateRacerRegistrationAsync())
            {
                StateHasChanged();
            }
            else
            {
                // Minors are never sent to MailChimp. The participant email is used if one is set,
                // otherwise the account email. The phone is sent as country code and number joined
                // by a space only when the detail fields are shown.
                if(_enableMailChimp && _pageModel.WhoRadio != "A minor")
                {
                    var email = string.IsNullOrEmpty(_pageModel.ParticipantEmail) ? _pageModel.UserEmail : _pageModel.ParticipantEmail;
                    var number = _showPartDetails && !string.IsNullOrEmpty(_pageModel.MobilePhoneCountryCode) && !string.IsNullOrEmpty(_pageModel.MobilePhoneNumber) ? _pageModel.MobilePhoneCountryCode + " " + _pageModel.MobilePhoneNumber : string.Empty;

                    // The task is discarded, so navigation does not wait for the MailChimp update
                    // and its result is not checked.
                    _ = Api.UpdateUserAsync(EventId, DayId, email, _pageModel.FirstName, _pageModel.LastName, number, _pageModel.SelectedDistance);
                }

                // The only place that sets step 1 as validated; every save through
                // SavePageInfoAsync sets it back to false.
                await Registration.SetStep1ValidatedAsync(ParticipantIndex, true);
                await Gtm.TriggerEventAsync("Page1Completed");
                Navigation.NavigateTo($"/info/{EventId}?day={DayId}&index={ParticipantIndex}", false);
            }
        }

        /// <summary>
        /// Saves both models and scrolls the page through the "OnScrollEvent" script function.
        /// Field errors are shown first when any exist; otherwise the demographic areas have
        /// already put their own messages on the page.
        /// </summary>
        private async void HandleInvalidSubmit()
        {
            _regModel ??= new RacerRegistrationUiModel() { Key = $"{Guid.NewGuid()}" };
            await Registration.Save(ParticipantIndex, _regModel);
            await SavePageInfoAsync();

            if(_errors.Any())
            {
                _customValidation?.DisplayErrors(_errors);
                await JSRuntime.InvokeVoidAsync("OnScrollEvent");
            }
            else
            {
                await JSRuntime.InvokeVoidAsync("OnScrollEvent");
            }
        }

        /// <summary>
        /// An answer cleared to empty removes its stored response; Single requires exactly one
        /// response for that question. Any answer change also clears both existing-registration
        /// flags.
        /// </summary>
        private async Task OnChangedHandler(string oldValue, string newValue, QuestionModel question, QuestionAnswerTypeModel answerType, bool IsValid)
        {
            if(string.IsNullOrEmpty(newValue))
            {
                var item = _pageModel.DemographicResponses.Single(c => c.QuestionId == question.Id);
                _pageModel.DemographicResponses.Remove(item);
            }

            _doesRegistrationExist = false;
            _doesRegistrationExist2 = false;
            await Task.Run(StateHasChanged);
        }

        private async Task<bool> ValidateRacerRegistrationAsync()
        {   
            await Registration.ReadAll();
            var user = new UserRaceModel() {  RaceId = _pageModel.RaceId!.Value };
            user.Email = string.IsNullOrEmpty(_pageModel.ParticipantEmail) ? _pageModel.UserEmail : _pageModel.ParticipantEmail;
            user.FirstName = _pageModel.FirstName;
            user.LastName = _pageModel.LastName;
            return true;
        }

        /// <summary>
        /// An empty or null code passes with no server call; otherwise the server decides, and the
        /// result is kept for the page to show.
        /// </summary>
        private async Task<bool> ValidateReferralCode()
        {
            if(_pageModel.ReferralCode == "" || _pageModel.ReferralCode == null)
            {
                return true;
            }

            ReferralValidationModel referral = new ReferralValidationModel
            {
                Code = _pageModel.ReferralCode,
                EventId = EventId,
                DayId = Convert.ToInt32(DayId),
            };

            _validReferral = await Api.DoesReferralExistAsync(referral);

            return _validReferral;
        }

        /// <summary>
        /// Async void handler after a participant is removed. It re-applies self info, then moves
        /// the current slot so it still points at the same entry. At slot 2, removing 1 gives 1; at
        /// slot 0, removing 0 gives -1, which is clamped to 0; removing 3 leaves slot 2.
        /// </summary>
        private async void OnParticipantRemovedHandler(int index)
        {
            Console.WriteLine($"index: {index},  ParticipantIndex: {ParticipantIndex}");
            await Registration.ApplySelfInfoAsync();
            
            if(index <= ParticipantIndex)
            {
                ParticipantIndex -= 1;
            }

            if(ParticipantIndex < 0)
            {
                ParticipantIndex = 0;
            }
        
            Navigation.NavigateByProxyTo($"/register/{EventId}?day={DayId}&index={ParticipantIndex}");
        }

        /// <summary>
        /// A trailing dot fails at once. Otherwise the input must parse as a MailAddress whose bare
        /// Address equals the trimmed input, so a form such as a display name with the address in
        /// angle brackets fails.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            var trimmedEmail = email.Trim();

            if (trimmedEmail.EndsWith("."))
            {
                return false; 
            }
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == trimmedEmail;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Records one birth date part (0 month, 1 day, 2 year; 3 only re-checks) and, once all
        /// three are set, computes the age on race day and checks it against the race limits.
        /// Errors are shown directly and are not added to _errors.
        /// </summary>
        internal void CalculateAge(string value, int index)
        {
            _customValidation?.ClearErrors();

            var errors = new Dictionary<string, List<string>>();

            switch(index)
            {
                case 0:
                    _pageModel.DOBMonth = value;
                    break;
                
                case 1:
                    _pageModel.DOBDay = value;
                    break;

                case 2:
                    _pageModel.DOBYear = value;
                    break;

                case 3:
                    break;
            }
            
            if(_pageModel.DOBYear is not null && _pageModel.DOBMonth is not null && _pageModel.DOBDay is not null)
            {
                int userBirthYear = Convert.ToInt32(_pageModel.DOBYear);
                int userBirthMonth = Convert.ToInt32(_pageModel.DOBMonth);
                int userBirthDay = Convert.ToInt32(_pageModel.DOBDay);
                // DaysInMonth follows leap years, so day 29 of month 2 passes only in a leap year
                // and day 30 never does.
                if(userBirthDay > DateTime.DaysInMonth(userBirthYear, userBirthMonth))
                {
                    errors.Add("DOBDay", new List<string>() { "Birth date is not valid." });
                    _customValidation?.DisplayErrors(errors);
                    StateHasChanged();
                    return;
                }

                int raceYear = _eventModel.EventDate.EventDayUtc.Year;
                int raceMonth = _eventModel.EventDate.EventDayUtc.Month;
                int raceDay = _eventModel.EventDate.EventDayUtc.Day;

                var dob = new DateTime(userBirthYear, userBirthMonth, userBirthDay);
                var raceDate = new DateTime(raceYear, raceMonth, raceDay);
        
                // Year difference, minus one if the birthday falls after race day in the race
                // year. Race and birth on the same month and day 24 years apart give 24; a
                // birthday one day later gives 23.
                var age = raceDate.Year - dob.Year;

                if(dob.Date > raceDate.AddYears(-age))
                {
                    age--;
                }
                
                _pageModel.DOBRaceDay = age.ToString();

                // A limit of zero or less means no bound. Both checks write to the "DOBRaceDay"
                // key, and at most one can fail.
                if(_pageModel.RaceMinAge > 0)
                {
                    if(age < _pageModel.RaceMinAge)
                    {
                        var errorMessage = $"You must be at least {_pageModel.RaceMinAge} years old to participate.";
                        errors.Add("DOBRaceDay", new List<string>() { errorMessage});
                    }
                }

                if(_pageModel.RaceMaxAge > 0)
                {
                    if(age > _pageModel.RaceMaxAge)
                    {
                        var errorMessage = $"You must be less than {_pageModel.RaceMaxAge} years old to participate.";
                        errors.Add("DOBRaceDay", new List<string>() { errorMessage});
                    }
                }

                if(errors.Any())
                {
                    _customValidation?.DisplayErrors(errors);
                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// A self-applied copy counts only after the first "me" entry has passed both steps.
        /// </summary>
        private bool IsSelfApplied()
        {
            return _pageModel.IsSelfApplied && _firstMeComplete;
        }
        #endregion

        /// <summary>
        /// Returns the text of the enum member's DescriptionAttribute, or the member name when it
        /// has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            DescriptionAttribute[]? attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if(attributes != null && attributes.Any())
            {
                return attributes.First().Description;
            }

            return value.ToString();
        }

    }
}
