/*
 * A Blazor page for the participant-details step of registration. It works on one stored
 * participant, picked by index, and loads event days, user options, demographic questions and
 * GoFundraise charities around that record. On submit it saves the record and checks address,
 * personal, emergency-contact, fundraising and age rules into `_errors` along with the question
 * area. It then goes on to the next enabled step, or back to the register page for a new
 * participant. `CalculateAge` clears `_errors` before `HandleValidSubmit` refills it, so the order
 * of those two calls decides which messages survive.
 */
using AutoMapper;
using PeldaNia.Client.Extensions;
using PeldaNia.Client.Models;
using PeldaNia.Client.Models.Gtm;
using PeldaNia.Client.Models.Pages;
using PeldaNia.Client.Services;
using PeldaNia.Client.Shared;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.EventDay;
using PeldaNia.Domain.Models.GoFundraise;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.ComponentModel;
using System.Web;

namespace PeldaNia.Client.Pages;

[Route("/info/{EventId:int}")]
    public partial class RegistrationParticipantInfo : LayoutComponentBase
{
    /// <summary>
    /// Dialog used by `LoadPageDataAsync` to show the message of any exception raised while the
    /// page loads.
    /// </summary>
    private ModalDialog Modal { get; set; }

    [Parameter]
    public int EventId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "day")]
    public string DayId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "index")]
    public string QueryIndex { get; set; }

    /// <summary>
    /// Set from the `index` query value in `LoadPageDataAsync`, or from the participant count when
    /// that value is absent. `OnParticipantRemovedHandler` moves it down.
    /// </summary>
    public int ParticipantIndex { get; set; }

    [Inject]
    private GtmContext Gtm { get; set; }

    [Inject]
    private DemographicsContext DemographicsContext { get; set; }

    [Inject]
    private PageLockerService PageLocker { get; set; }

    [Inject]
    private EventContext EventContext { get; set; }

    [Inject]
    private IMapper Mapper { get; set; }

    [Inject]
    private ApiClient Api { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    [Inject]
    private ParticipantRegistrationService Registration { get; set; }

    [Inject]
    IJSRuntime JSRuntime { get; set; }

    private EventModel _eventModel = new EventModel();
    private QuestionsEnvelopeModel _demographicsModel = new QuestionsEnvelopeModel();
    private RegistrationParticipantInfoPageModel _pageModel = new RegistrationParticipantInfoPageModel();
    private ParticipantRegistrationFormValues _valueModel = new ParticipantRegistrationFormValues();
    private List<GoFundraiseCharityModel> _gfrCharityModels = new List<GoFundraiseCharityModel>();
    private int _totalParticipantCount;
    /// <summary>
    /// When this is 0, a valid submit moves on to the next step; any other value sends the user to
    /// the register page for a new participant. `HandleInvalidSubmit` sets it back to 0.
    /// </summary>
    private int _submitTarget = 0;
    private int _firstMeIndex;
    private bool _firstMeComplete;
    /// <summary>
    /// Incremented after each save, so its changing value marks that stored participant data has
    /// changed.
    /// </summary>
    private int _participantListRefreshSignal = 0;
    private bool _enableTeams = false;
    private bool _enableDonations = false;
    private bool _enableAddons = false;
    private bool _enableGoFundraise = false;
    private bool _gfrRequired = false;
    /// <summary>
    /// These step numbers are only defaults; `ReadPageInfoAsync` recomputes all five from the
    /// enabled-section flags.
    /// </summary>
    private int _teamsPageNum = 3;
    private int _donationsPageNum = 4;
    private int _summaryPageNum = 5;
    private int _checkoutPageNum = 6;
    private int _addonsPageNum = 5;
    private bool _isLoading = true;
    private string _firstName = string.Empty;
    private string _lastName = string.Empty;
    private string _additionalParam = string.Empty;
    private string _gfrSubText = string.Empty;
    private decimal? _gfrCharityId;
    private UserGenderModel[] _genderOptions = new UserGenderModel[0];
    private StateProvinceModel[] _statesProvinces = new StateProvinceModel[0];
    private CountryCodeModel[] _countryCodes = new CountryCodeModel[0];
    private bool _hideEmergencyContactInfo = false;
    /// <summary>
    /// Question area whose `Validate` runs on submit. While it is null, the questions count as
    /// valid.
    /// </summary>
    private DemographicsArea? _additionalInfo;
    private bool _showQuestions = true;
    private bool _showPartDetails = true;
    private bool _showPartAddress = true;
    private string _gfrLabel = "GoFundraise Charities";
    private CustomValidation? _customValidation; // Variable to store the component instance
    /// <summary>
    /// Maps each field name to its messages. Entries go in with `Add`, which throws on a repeated
    /// key, so a key can be added only once between clears.
    /// </summary>
    private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

    /// <summary>
    /// Loads all page data once per component instance, before the first parameter pass reads the
    /// record again.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await Task.Run(LoadPageDataAsync);
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Keeps the page locked while `_isLoading` is true. It unlocks on the first render after
    /// loading finishes or fails.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        await PageLocker.SetPageLockedStateAsync(_isLoading);
    }

    /// <summary>
    /// Runs on every parameter change, including query-only navigation back to this page. After
    /// redirecting home for a missing event or day it does not return, so the record is still read.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if ((EventId < 1) || string.IsNullOrEmpty(DayId) || DayId == "0")
        {
            Navigation.NavigateTo("/", forceLoad: false);
        }

        await ReadPageInfoAsync();

    }

    #region Private Methods

    /// <summary>
    /// Loading starts with a set of redirect checks: no participants, a stored event or day that
    /// differs from the route, and no valid event day. Only then does it load the event, the
    /// tracking container, the user options and the questions, and clear `_isLoading`.
    /// </summary>
    private async Task LoadPageDataAsync()
    {
        try
        {
            _totalParticipantCount = await Registration.GetTotalParticipantCountAsync();
            // With no stored participants there is nothing to show, so the flow restarts through
            // `/clear`.
            if (_totalParticipantCount == 0)
            {
                Console.WriteLine("**>> No participants, redirecting to Index");
                Navigation.NavigateTo("/clear", forceLoad: false);
                return;
            }
            // Example: with 3 stored participants and no index, the page edits participant 2, the
            // last one. A non-numeric index throws, and the catch block shows the error.
            ParticipantIndex = string.IsNullOrEmpty(QueryIndex) ? (_totalParticipantCount - 1) : Convert.ToInt32(QueryIndex);

            await ReadPageInfoAsync();

            // A stored record from another event or day overrides the route. For example, stored
            // event 12 day 3 on `/info/12?day=4` is sent to `/info/12?day=3`. The raw `QueryIndex`
            // is reused, so it stays empty when none was given.
            if (_pageModel.EventId > 0 && (_pageModel.EventId != EventId || 
                string.IsNullOrEmpty(DayId) || (_pageModel.DayId != Convert.ToInt16(DayId))))
            {
                Navigation.NavigateByProxyTo($"/info/{_pageModel.EventId}?day={_pageModel.DayId}&index={QueryIndex}");
                return;
            }

            // List and check for valid event days
            List<EventDayModel> eventDays = await Api.GetEventDaysAsync(EventId);
            if (!eventDays.Any())
            {
                Console.WriteLine($"---------->> No event days available for Event {EventId}");
                Navigation.NavigateByProxyTo("/");
                return;
            }

            // Ids of the days this event offers, used below to reject a day id the event does not
            // have.
            var validEventDays = eventDays.Select(c => c.Id).ToList();

            // No event day passed - use the first available day
            if (string.IsNullOrEmpty(DayId))
            {
                // Both this case and the invalid-day case send the user back to the register page
                // for the first day, with a full reload.
                Console.WriteLine("---------->> No event day passed to page.");
                var useDay = eventDays.FirstOrDefault().Id.ToString();
                Navigation.NavigateTo($"/register/{EventId}?day={useDay}&index={ParticipantIndex}", forceLoad: true);
                return;
            }
            else
            {
                // Invalid event day passed to this page
                if (!validEventDays.Contains(Convert.ToInt16(DayId)))
                {
                    Console.WriteLine("---------->> Invalid event day passed to page.");
                    var useDay = eventDays.FirstOrDefault().Id.ToString();
                    Navigation.NavigateTo($"/register/{EventId}?day={useDay}&index={ParticipantIndex}", forceLoad: true);
                    return;
                }
            }

            // The event must load before the tracking container, the event-model mapping and the
            // config reads below, because all of them read `EventContext.Current`.
            await EventContext.LoadEventAsync(EventId, Convert.ToInt16(DayId));
            await Gtm.LoadEventContainerAsync(EventContext.Current);
            await Gtm.TriggerEventAsync("trh_runner_details");

            var userOptions = await Api.GetUserOptionsAsync(EventId);
            _genderOptions = userOptions.Genders.ToArray();
            _statesProvinces = userOptions.StatesProvinces.ToArray();
            _countryCodes = userOptions.CountryCodes.ToArray();

            // Questions load only for a known race and when the record allows them.
            // `_showQuestions` was set by `ReadPageInfoAsync` just above.
            if (_pageModel.RaceId > 0 && _showQuestions)
            {
                await DemographicsContext.LoadQuestionsAsync(_pageModel.RaceId, Convert.ToInt32(DayId), force: true);
                _demographicsModel = DemographicsContext.Current;
            }
            else
            {
                // A null model marks that this participant has no demographic questions.
                _demographicsModel = null;
            }

            Mapper.Map(EventContext.Current, _eventModel);

            // The hide flag is kept both on the saved model and in the field that the
            // emergency-contact checks read on submit.
            _pageModel.HideEmergencyContactInfo = _hideEmergencyContactInfo = EventContext.Current.Config.HideEmergencyContactInfo;

            // Details and address are handled on this page only when the event config puts them in
            // slot 1. Otherwise their required-field checks are skipped.
            _showPartDetails = EventContext.Current.Config.ParticipantDetailsSlot == ParticipantInfoLocation.Slot1;
            _showPartAddress = EventContext.Current.Config.ParticipantAddressSlot == ParticipantInfoLocation.Slot1;

            // These flags are added to the register-page URL when the user adds another
            // participant.
            _additionalParam = _pageModel.IsBypass ? "&bypass=true" : string.Empty;
            _additionalParam += _pageModel.IsKiosk ? "&kiosk=true" : string.Empty;

            // The three choices with negative ids come first, ahead of the real charities. The
            // list is only filled when fundraising is enabled and at least one charity exists.
            if (_pageModel.EnableGoFundraise && (_pageModel.GoFundraiseCharities != null) && _pageModel.GoFundraiseCharities.Any())
            {
                _gfrCharityModels?.Add(new GoFundraiseCharityModel { Id = -1, Name = "I am not interested in fundraising" });
                _gfrCharityModels?.Add(new GoFundraiseCharityModel { Id = -2, Name = "I already have a fundraising page" });
                _gfrCharityModels?.Add(new GoFundraiseCharityModel { Id = -3, Name = "I would like to fundraise for a charity not listed here" });
                _gfrCharityModels?.AddRange(_pageModel.GoFundraiseCharities);

                if (EventContext.Current.Config.GoFundraiseConfig != null)
                {
                    _gfrLabel = EventContext.Current.Config.GoFundraiseConfig.Label ?? "GoFundraise Charities";
                    _gfrSubText = EventContext.Current.Config.GoFundraiseConfig.SubText;
                    // A required dropdown is marked by appending an asterisk to its label.
                    _gfrLabel = EventContext.Current.Config.GoFundraiseConfig.IsDropdownRequired ? _gfrLabel + " *" : _gfrLabel;
                }
            }

            // Clearing `_isLoading` before re-rendering lets `OnAfterRenderAsync` unlock the page.
            _isLoading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // Errors still end the loading state, so the page unlocks with the message shown.
            Modal.Open(ex.Message);
            Console.WriteLine(ex);
            _isLoading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Reads the participant at `ParticipantIndex` into `_pageModel` and copies its section flags
    /// into fields. It then derives the step numbers, checks whether the first "me" participant
    /// finished both steps, recomputes age, and defaults both phone country codes. Both the first
    /// load and every parameter pass call it.
    /// </summary>
    public async Task ReadPageInfoAsync()
    {
        var data = await Registration.Read<RacerRegistrationUiModel>(ParticipantIndex);

        _firstName = data.FirstName;
        _lastName = data.LastName;

        Mapper.Map(data, _pageModel);
        Mapper.Map(EventContext.Current, _eventModel);
        _gfrCharityId = _pageModel.GoFundraiseCharityId;
        Console.WriteLine($"**************************** {_gfrCharityId} {data.GoFundraiseCharityId}  ******************");

        // Info page uses different numbering, depending on availability of additional sections
        _enableTeams = _pageModel.EnableTeams;
        // The teams number uses only the teams flag, donations uses the teams and donations flags,
        // and addons, summary and checkout use all three. Summary and checkout sit one and two
        // above addons.
        _enableDonations = _pageModel.EnableDonations;
        _enableAddons = _pageModel.EnableAddons;
        _showQuestions = _pageModel.ShowQuestions;
        _enableGoFundraise = _pageModel.EnableGoFundraise;
        _gfrRequired = _pageModel.GoFundraiseRequired;
        _teamsPageNum = new bool[] { _enableTeams }.CountTrue() + 2;
        _donationsPageNum = new bool[] { _enableTeams, _enableDonations }.CountTrue() + 2;
        _addonsPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons}.CountTrue() + 2;
        _summaryPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 3;
        _checkoutPageNum = new bool[] { _enableTeams, _enableDonations, _enableAddons }.CountTrue() + 4;

        // A negative index means there is no "me" participant. In that case `_firstMeComplete`
        // keeps its previous value.
        _firstMeIndex = await Registration.ReturnFirstMeIndex();
        if (_firstMeIndex >= 0)
        {
            var firstMeData = await Registration.Read<RacerRegistrationUiModel>(_firstMeIndex);
            _firstMeComplete = firstMeData.IsValidatedStep1 && firstMeData.IsValidatedStep2;
        }

        // Passing the month back in with index 0 leaves it unchanged, so this only recomputes age
        // and range errors for a complete birth date.
        if (!string.IsNullOrEmpty(_pageModel.DOBMonth) && !string.IsNullOrEmpty(_pageModel.DOBDay) && !string.IsNullOrEmpty(_pageModel.DOBYear))
        {
            CalculateAge(_pageModel.DOBMonth, 0);
        }

        // A missing country code defaults to id 1 with code "1". The emergency code below gets the
        // same default.
        if (_pageModel.MobilePhoneCountryCode == null)
        {
            _pageModel.MobilePhoneCountryCodeId = 1;
            _pageModel.MobilePhoneCountryCode = "1";
        }

        if (_pageModel.EmergencyPhoneCountryCode == null)
        {
            _pageModel.EmergencyPhoneCountryCodeId = 1;
            _pageModel.EmergencyPhoneCountryCode = "1";
        }
    }

    /// <summary>
    /// Every save marks step 2 as unvalidated, so only a submit that passes all checks leaves it
    /// validated.
    /// </summary>
    public async Task SavePageInfoAsync()
    {
        _pageModel.HideEmergencyContactInfo = EventContext.Current?.Config?.HideEmergencyContactInfo == true;
        await Registration.Save(ParticipantIndex, _pageModel);
        await Registration.SetStep2ValidatedAsync(ParticipantIndex, false);

        // When this participant is the "me" registrant and not self-applied, the fields it locks
        // are copied into each self-applied participant. The loop runs up to the count read at
        // load time.
        if (_pageModel.IsMe() && (_pageModel.IsSelfApplied == false))
        {
            var regs = await Registration.ReadAll();
            for (int i = 0; i < _totalParticipantCount; i++)
            {
                var reg = regs.Participants[i];
                if (reg.IsSelfApplied)
                {
                    // Update "self-applied" participant with those fields locked by "me" registrant as they are captured in not-skippable questions
                    reg.Gender = _pageModel.Gender;
                    reg.DobMonth = _pageModel.DOBMonth;
                    reg.DobDay = _pageModel.DOBDay;
                    reg.DobYear = _pageModel.DOBYear;
                    reg.DobRaceDay = _pageModel.DOBRaceDay;

                    reg.Street1 = _pageModel.Street1;
                    reg.Street2 = _pageModel.Street2;
                    reg.City = _pageModel.City;
                    reg.State = _pageModel.State;
                    reg.Zip = _pageModel.Zip;

                    reg.DobDay = _pageModel.DOBDay;
                    reg.MobilePhoneCountryCode = _pageModel.MobilePhoneCountryCode;
                    reg.MobilePhoneCountryCodeId = _pageModel.MobilePhoneCountryCodeId;
                    reg.MobilePhoneNumber = _pageModel.MobilePhoneNumber;

                    await Registration.Save(i, reg);
                }
            }
        }

        // Bumped after the copies are saved, so anything that watches this value sees the latest
        // stored records.
        _participantListRefreshSignal++;
        StateHasChanged();
    }


    /// <summary>
    /// Returns the enum field's `DescriptionAttribute` text. A value without one falls back to its
    /// name.
    /// </summary>
    public static string GetEnumDescription(System.Enum value)
    {
        var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
        return attributes != null && attributes.Length > 0 ? attributes.First().Description : value.ToString();
    }

    /// <summary>
    /// Handles a submit that passed the form's validation. The order matters: it saves, recomputes
    /// age (which clears `_errors`), marks step 2 validated, then adds the required-field errors.
    /// If any check fails, `HandleInvalidSubmit` clears the validated flag again.
    /// </summary>
    private async void HandleValidSubmit()
    {
        await SavePageInfoAsync();
        CalculateAge(_pageModel.DOBMonth, 0); // clears the errors, then holds the birth date to the race's age limits
        _customValidation?.ClearErrors();

        // Set before the checks below. Any failure leads to `HandleInvalidSubmit`, which sets it
        // back to false.
        await Registration.SetStep2ValidatedAsync(ParticipantIndex, true);

        // Address fields are required only when the address is shown in slot 1 on this page.
        if (_showPartAddress)
        {
            if (string.IsNullOrEmpty(_pageModel.Street1))
            {
                _errors.Add("Street1", new List<string> { "Street address is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.City))
            {
                _errors.Add("City", new List<string> { "City is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.State))
            {
                _errors.Add("State", new List<string> { "State is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.Zip))
            {
                _errors.Add("Zip", new List<string> { "Zipcode is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.CountryCode))
            {
                _errors.Add("CountryCode", new List<string> { "Address country code is required." });
            }
        }

        if (_showPartDetails)
        {
            // A gender of 0 counts the same as no choice.
            if (!_pageModel.Gender.HasValue || (_pageModel.Gender == 0))
            {
                _errors.Add("Gender", new List<string> { "Gender is required." });
            }
            if (string.IsNullOrEmpty(_pageModel.DOBYear))
            {
                _errors.Add("DOBYear", new List<string> { "Birth year is required." });
            }
            if (string.IsNullOrEmpty(_pageModel.DOBMonth))
            {
                _errors.Add("DOBMonth", new List<string> { "Birth month is required." });
            }
            if (string.IsNullOrEmpty(_pageModel.DOBDay))
            {
                _errors.Add("DOBDay", new List<string> { "Birth date is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.MobilePhoneCountryCode))
            {
                _errors.Add("MobilePhoneCountryCode", new List<string> { "Mobile phone country code is required." });
            }

            // `Length` counts every character, spaces and dashes included. Lengths from 8 to 14
            // pass; for example, 15 characters is too long and 7 is too short.
            if (string.IsNullOrEmpty(_pageModel.MobilePhoneNumber))
            {
                _errors.Add("MobilePhoneNumber", new List<string> { "Mobile phone number is required." });
            }
            else if (_pageModel.MobilePhoneNumber.Length > 14)
            {
                _errors.Add("MobilePhoneNumber", new List<string> { "Mobile phone number is too long." });
            }
            else if (_pageModel.MobilePhoneNumber.Length < 8)
            {
                _errors.Add("MobilePhoneNumber", new List<string> { "Mobile phone number is too short." });
            }
        }

        if (!_hideEmergencyContactInfo)
        {
            if (string.IsNullOrEmpty(_pageModel.EmergencyFirstName))
            {
                _errors.Add("EmergencyFirstName", new List<string> { "Emergency contact first name is required." });
            }
            if (string.IsNullOrEmpty(_pageModel.EmergencyLastName))
            {
                _errors.Add("EmergencyLastName", new List<string> { "Emergency contact last name is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.EmergencyRelation))
            {
                _errors.Add("EmergencyRelation", new List<string> { "Emergency contact relation is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.EmergencyPhoneCountryCode))
            {
                _errors.Add("EmergencyPhoneCountryCode", new List<string> { "Emergency contact phone country code is required." });
            }

            if (string.IsNullOrEmpty(_pageModel.EmergencyPhoneNumber))
            {
                _errors.Add("EmergencyPhoneNumber", new List<string> { "Emergency contact phone number is required." });
            }
            else if (_pageModel.EmergencyPhoneNumber.Length > 14)
            {
                _errors.Add("EmergencyPhoneNumber", new List<string> { "Emergency contact phone number is too long." });
            }
            else if (_pageModel.EmergencyPhoneNumber.Length < 8)
            {
                _errors.Add("EmergencyPhoneNumber", new List<string> { "Emergency contact phone number is too short." });
            }
        }

       // Fundraising becomes a required choice only when it is both enabled and required, and
       // kiosk registrations are exempt.
       if (_enableGoFundraise && _gfrRequired)
        {
            if (!_pageModel.GoFundraiseCharityId.HasValue && !_pageModel.IsKiosk)
            {
                _errors.Add("GoFundraiseCharityId", new List<string> { "Please let us know if you are interested in fundraising." });
            }
        }

            

        // Questions are validated separately from `_errors`, so a submit fails if either one
        // reports a problem.
        var questionsValid = _additionalInfo?.Validate(_customValidation) ?? true;

        if (!questionsValid || _errors.Any())
        {
            HandleInvalidSubmit();
        }
        else
        {
            // Goes to the first enabled optional step: teams, then donations, then addons, and
            // otherwise the summary. For example, with teams off and donations on, it goes to
            // donations.
            if (_submitTarget==0)
            {
                if (_enableTeams)
                {
                    Navigation.NavigateTo($"/teams/{EventId}?day={DayId}&index={ParticipantIndex}", forceLoad: false);
                }
                else if (_enableDonations)
                {
                    Navigation.NavigateTo($"/donations/{EventId}?day={DayId}&index={ParticipantIndex}", forceLoad: false);
                }
                else if (_enableAddons)
                {
                    Navigation.NavigateTo($"/addons/{EventId}?day={DayId}&index={ParticipantIndex}", forceLoad: false);
                }
                else
                {
                    Navigation.NavigateTo("/summary", forceLoad: false);
                }
            }
            else
            {
                // The index equals the participant count, the next free slot. For example, with 2
                // participants it opens index 2 and keeps the bypass and kiosk flags.
                Navigation.NavigateTo($"/register/{EventId}?day={DayId}&index={_totalParticipantCount}{_additionalParam}", forceLoad: false);
            }
            
        }
    }

    /// <summary>
    /// Shows the collected field errors, if there are any. Question errors are reported through the
    /// question area's own validation. It then sets the submit target back to "next step", marks
    /// step 2 unvalidated and runs the page's scroll script.
    /// </summary>
    private async void HandleInvalidSubmit()
    {
        Console.WriteLine($"----------> Errors: {_errors.Count} ***");
        if (_errors.Any())
        {
            _customValidation?.DisplayErrors(_errors);
        }

        _submitTarget = 0;
        await Registration.SetStep2ValidatedAsync(ParticipantIndex, false);
        await JSRuntime.InvokeVoidAsync("OnScrollEvent");
    }

    /// <summary>
    /// Index 0, 1 or 2 stores the value as the month, day or year; any other index stores nothing.
    /// All errors are cleared first. Age and the race's age limits are checked only when all three
    /// parts are non-null.
    /// </summary>
    internal void CalculateAge(string value, int index)
    {
        _customValidation?.ClearErrors();
        _errors.Clear();

        switch (index)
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
        }

        if (_pageModel.DOBYear != null && _pageModel.DOBMonth != null && _pageModel.DOBDay != null)
        {
            int userBirthYear = Convert.ToInt32(_pageModel.DOBYear);
            int userBirthMonth = Convert.ToInt32(_pageModel.DOBMonth);
            int userBirthDay = Convert.ToInt32(_pageModel.DOBDay);
            // A day past the month's end is rejected before any age is computed, and `DOBRaceDay`
            // keeps its old value. Examples are day 31 in month 4, or day 29 in month 2 of a
            // non-leap year.
            if (userBirthDay > DateTime.DaysInMonth(userBirthYear, userBirthMonth))
            {
                _errors.Add("DOBDay", new List<string> { "Birth date is not valid." });
                _customValidation?.DisplayErrors(_errors);
                StateHasChanged();
                return;
            }

            // The event date is rebuilt from its parts, which drops the time of day from the
            // comparison.
            int evtDateYear = _eventModel.EventDate.EventDayUtc.Year;
            int evtDateMonth = _eventModel.EventDate.EventDayUtc.Month;
            int evtDateDay = _eventModel.EventDate.EventDayUtc.Day;

            DateTime dob = new DateTime(userBirthYear, userBirthMonth, userBirthDay);
            DateTime evtDay = new DateTime(evtDateYear, evtDateMonth, evtDateDay);

            // Example: with the event year 30 above the birth year, born month 8 day 20 and an
            // event on month 6 day 10, the difference gives 30. The birthday has not come yet, so
            // the age becomes 29.
            int age = evtDay.Year - dob.Year; // years difference for dates less than the same year
            if (dob.Date > evtDay.AddYears(-age)) // for dates greater than the same year
                age--;
            _pageModel.DOBRaceDay = age.ToString();

            // Each limit applies only when it is positive. An age equal to the minimum or the
            // maximum passes.
            if (_pageModel.RaceMinAge > 0 && age < _pageModel.RaceMinAge)
            {
                var error = $"You must be at least {_pageModel.RaceMinAge} years old to participate.";
                _errors.Add("DOBRaceDay", new List<string> { error });
            }

            if (_pageModel.RaceMaxAge > 0 && age > _pageModel.RaceMaxAge)
            {
                var error = $"You must be less than {_pageModel.RaceMaxAge} years old to participate.";
                _errors.Add("DOBRaceDay", new List<string> { error });
            }

            if (_errors.Any())
            {
                _customValidation?.DisplayErrors(_errors);
                StateHasChanged();
            }
        }

    }

    /// <summary>
    /// True only for a self-applied participant whose first "me" registrant has validated both
    /// steps.
    /// </summary>
    private bool IsSelfApplied()
    {
        return _pageModel.IsSelfApplied && _firstMeComplete;
    }

/// <summary>
/// Every answer change saves the whole page model. The old and new values are only logged.
/// </summary>
private async Task OnChangedHandler(string oldValue, string newValue, QuestionModel question, QuestionAnswerTypeModel answerType, bool isValid)
{
    Console.WriteLine("Value=" + newValue + ", OldValue=" + oldValue);
    await SavePageInfoAsync();
}

/// <summary>
/// A nonzero id with a name is stored, including the negative "not listed" choices. Anything else
/// clears both fields. After that the record is saved and the page re-rendered.
/// </summary>
private async Task GfrCharityUpdateHandler(decimal gfrCharityId, string gfrCharityName)
{
    if (gfrCharityId != 0 && !string.IsNullOrEmpty(gfrCharityName))
    {
        _pageModel.GoFundraiseCharityId = _gfrCharityId = Convert.ToInt32(gfrCharityId);
        _pageModel.GoFundraiseCharityName = gfrCharityName;
    }
    else
    {
        _pageModel.GoFundraiseCharityId = _gfrCharityId = default;
        _pageModel.GoFundraiseCharityName = null;
    }

    await SavePageInfoAsync();
    await Task.Run(StateHasChanged);
}

/// <summary>
/// Keeps the index on the same participant after a removal. For example, while viewing 2, removing
/// 0 gives 1 and removing 3 leaves 2. The result is held at 0 or more and the page reloads.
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

    Navigation.NavigateByProxyTo($"/info/{EventId}?day={DayId}&index={ParticipantIndex}");

    return;
}

    #endregion

}
