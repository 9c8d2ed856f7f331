/*
 * Renders one row of FAQ links, one for each id in EventIds, finding the matching event in
 * EventModels by event id. Each link points to that event's configured support URI and opens in a
 * new tab. An id with no matching event produces no link.
 */
using AutoMapper;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.EventDay;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PeldaNia.Client.Shared
{
    public partial class SupportList : ComponentBase
    {
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IMapper Mapper { get; set; }
        [Inject] private PersistService Persist { get; set; }
        [Inject] private ApiClient Api { get; set; }

        /// <summary>
        /// Both parameters default to empty lists, so a caller that sets neither gets an empty row
        /// instead of a null reference.
        /// </summary>
        [Parameter]
        public List<EventDayCalendarModel> EventModels { get; set; } = new List<EventDayCalendarModel>();

        [Parameter]
        public List<int> EventIds { get; set; } = new List<int>();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "form-row text-center p-2");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "col-12");
            int index = 0;
            // Walks EventIds in order, so the links follow the order of the ids and not the order
            // of EventModels.
            while ( index < EventIds.Count)
            {
                // Takes the first model whose Event.Id matches; a repeated id in EventIds draws
                // the same link again.
                var eventModel = EventModels.FirstOrDefault(c => c.Event.Id == EventIds[index]);
                // The separator depends on position in EventIds, not on which links are actually
                // drawn: every id except the last gets " | " when its model is found.
                var trailing = index == (EventIds.Count-1) ? "" : " | ";
                if(eventModel != null)
                {
                    __builder.OpenElement(4, "a");
                    // With no Config the value is null, and Blazor leaves a null attribute off, so
                    // the anchor has no href.
                    __builder.AddAttribute(5, "href", eventModel.Config?.SupportUri);
                    __builder.AddAttribute(6, "target", "_blank");
                    __builder.OpenElement(7, "span");
                    __builder.AddAttribute(8, "style", "font-size: 11pt;");
                    // Link text is the event name followed by " FAQ".
                    __builder.AddContent(9, eventModel.Event.Name);
                    __builder.AddContent(10, " FAQ");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddContent(11, trailing);
                }
                index++;
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Yields once and changes no state.
            await Task.Yield();
        }
    }
}
