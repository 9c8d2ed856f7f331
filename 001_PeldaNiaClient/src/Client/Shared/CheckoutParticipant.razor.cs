/*
 * Renders one participant's card at checkout: either a header showing the participant's number,
 * completion status and a remove icon, or a remove confirmation prompt, followed in both cases by
 * a ParticipantSummary. Completion comes from the participant's per-step validation flags.
 * GetFixPath picks the first unfinished step, and a clickable banner navigates to that page,
 * passing event, day and card index in the URL. Removal takes two clicks: the icon sets
 * RemoveIndex to 1, which swaps the header for Yes/Cancel buttons, and Yes resets the flag and
 * then awaits the parent's OnDeleted with this card's Index. Subscription changes raised by the
 * summary are forwarded to the parent's OnSubscriptionUpdate.
 */
using AutoMapper;

using PeldaNia.Client.Services;
using PeldaNia.Domain;
using PeldaNia.Domain.Models.Registration;
using PeldaNia.Domain.Models.User;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Text.Json;

namespace PeldaNia.Client.Shared
{
    public class CheckoutParticipant : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private ParticipantRegistrationService Registration { get; set; }

        [Parameter]
        public RacerRegistrationUiModel Participant { get; set; }
        [Parameter]
        public int Index { get; set; }

        [Parameter]
        public Func<int, Task> OnDeleted { get; set; }

        [Parameter]
        public Func<Task> OnSubscriptionUpdate { get; set; }

        /// <summary>
        /// Acts as a 0/1 flag: 1 renders the remove confirmation instead of the normal header, 0
        /// renders the header; only RemoveToggle changes it.
        /// </summary>
        public int RemoveIndex { get; set; } = 0;
        /// <summary>
        /// One-based display number set from Index when the component initializes, so Index 0 is
        /// shown as "Participant #1".
        /// </summary>
        public int ParticipantNumber { get; set; }
        UserGenderModel[] _genderOptions { get; set; } = new UserGenderModel[] { };

        protected override async Task OnInitializedAsync()
        {
            this.ParticipantNumber = this.Index + 1;
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "card participant");
            // The confirmation branch replaces only the header and fix banner; the
            // ParticipantSummary below is still rendered.
            if (this.RemoveIndex == 1)
            {
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "card-header border-danger alert-danger");
                __builder.AddAttribute(4, "role", "alert");

                __builder.OpenElement(5, "h3");
                __builder.AddContent(6, $"Are you sure you want to remove participant #{this.ParticipantNumber}?");
                __builder.CloseElement();

                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "d-flex justify-content-center submit-button-container submit-group mt-3");

                __builder.OpenElement(9, "button");
                // Yes triggers the real removal through DeleteParticipant, which clears the flag
                // before notifying the parent.
                __builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteParticipant));
                __builder.AddAttribute(11, "class", "btn btn-dark my-1");
                __builder.AddContent(12, "Yes");
                __builder.CloseElement();

                __builder.AddMarkupContent(13, "&nbsp;&nbsp;&nbsp;");

                __builder.OpenElement(14, "button");
                // Cancel flips RemoveIndex back to 0, restoring the normal header without touching
                // the participant.
                __builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveToggle));
                __builder.AddAttribute(16, "class", "btn btn-outline-dark my-1");
                __builder.AddContent(17, "Cancel");
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                // The status suffix is empty when every required step is validated, so a complete
                // card reads just "Participant #1 ".
                var status = this.IsRegistrationComplete() ? "" : "(INCOMPLETE)";

                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "card-header");

                __builder.OpenElement(20, "h3");
                __builder.AddContent(21, $"Participant #{this.ParticipantNumber} {status}");
                __builder.CloseElement();

                __builder.OpenElement(22, "svg");
                // Clicking the icon does not delete anything; it only flips RemoveIndex to 1 so
                // the next render shows the confirmation.
                __builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveToggle));
                __builder.AddAttribute(24, "xmlns", "http://www.w3.org/2000/svg");
                __builder.AddAttribute(25, "width", "16");
                __builder.AddAttribute(26, "height", "16");
                __builder.AddAttribute(27, "fill", "currentColor");
                __builder.AddAttribute(28, "class", "bi bi-x-circle-fill");
                __builder.AddAttribute(29, "viewBox", "0 0 16 16");
                __builder.AddMarkupContent(30, "<path d=\"M16 8A8 8 0 1 1 0 8a8 8 0 0 1 16 0zM5.354 4.646a.5.5 0 1 0-.708.708L7.293 8l-2.647 2.646a.5.5 0 0 0 .708.708L8 8.707l2.646 2.647a.5.5 0 0 0 .708-.708L8.707 8l2.647-2.646a.5.5 0 0 0-.708-.708L8 7.293 5.354 4.646z\"></path>");
                __builder.CloseElement();

                __builder.CloseElement();

                // A null path means no step needs fixing, so the banner is omitted; it is null in
                // exactly the cases where IsRegistrationComplete returns true.
                var fixPath = this.GetFixPath();
                if (fixPath != null)
                {
                    // For example, path "/info", EventId 5, DayId 2 and Index 0 give
                    // "/info/5?day=2&index=0"; the index lets the target page know which
                    // participant to edit.
                    var target = $"{fixPath}/{this.Participant.EventId}?day={this.Participant.DayId}&index={this.Index}";
                    __builder.OpenElement(31, "div");
                    __builder.AddAttribute(32, "class", "d-flex justify-content-center pt-2 pb-2 alert-danger");
                    __builder.AddAttribute(33, "role", "button");
                    // The two false arguments ask for client-side navigation without a full page
                    // reload and add a new history entry rather than replacing the current one.
                    __builder.AddAttribute(34, "onclick", new Action(() => Navigation.NavigateTo(target, false, false)));
                    __builder.AddContent(35, "Click here to fix this profile.");
                    __builder.CloseElement();
                }
            }

            __builder.OpenComponent<ParticipantSummary>(36);
            __builder.AddAttribute(37, "Participant", this.Participant);
            __builder.AddAttribute(38, "Index", this.Index);
            __builder.AddAttribute(39, "OnSubscriptionUpdate", new Func<Task>(SubscriptionUpdateHandler));
            __builder.CloseComponent();

            __builder.CloseElement();
        }

        /// <summary>
        /// Steps are checked in a fixed order (registration, info, then teams, donations and addons
        /// only when each is enabled), and the first unvalidated one wins, so a participant missing
        /// both step 2 and teams is sent to "/info" first.
        /// </summary>
        private string GetFixPath()
        {
            if (!this.Participant.IsValidatedStep1)
            {
                return "/register";
            }
            if (!this.Participant.IsValidatedStep2)
            {
                return "/info";
            }
            if (this.Participant.EnableTeams && !this.Participant.IsValidatedTeams)
            {
                return "/teams";
            }
            if (this.Participant.EnableDonations && !this.Participant.IsValidatedDonations)
            {
                return "/donations";
            }
            if (this.Participant.EnableAddons && !this.Participant.IsValidatedAddons)
            {
                return "/addons";
            }
            return null;
        }

        /// <summary>
        /// Wrapped in its own method so the summary receives a stable delegate that forwards to
        /// whatever OnSubscriptionUpdate the parent currently supplies.
        /// </summary>
        private async Task SubscriptionUpdateHandler()
        {
            await this.OnSubscriptionUpdate();
        }

        private void RemoveToggle()
        {
            if (this.RemoveIndex == 0)
            {
                RemoveIndex = 1;
            }
            else
            {
                RemoveIndex = 0;
            }
        }

        private async Task DeleteParticipant()
        {
            // The flag is reset before awaiting the parent, so if this component is kept and
            // re-rendered it shows the normal header rather than a stale confirmation.
            this.RemoveToggle();
            await this.OnDeleted(this.Index);
        }

        /// <summary>
        /// Steps 1 and 2 are always required; teams, donations and addons count only when enabled.
        /// For example, with teams enabled but not validated, the result is false even if all other
        /// flags are true.
        /// </summary>
        private bool IsRegistrationComplete()
        {
            bool isComplete = this.Participant.IsValidatedStep1 && this.Participant.IsValidatedStep2;
            if (this.Participant.EnableTeams)
            { 
                isComplete = isComplete && this.Participant.IsValidatedTeams;
            }
            if (this.Participant.EnableDonations)
            {
                isComplete = isComplete && this.Participant.IsValidatedDonations;
            }
            if (this.Participant.EnableAddons)
            {
                isComplete = isComplete && this.Participant.IsValidatedAddons;
            }
            return isComplete;
        }
    }
}
