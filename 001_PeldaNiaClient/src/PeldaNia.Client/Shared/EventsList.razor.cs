/*
 * Renders a list of event days as clickable rows, one per item of the EventModels parameter, in
 * list order. Each row shows an optional banner image, the event's name and city, and the day's
 * date. Clicking anywhere on a row navigates to the registration page for that event and day. The
 * markup is built by hand in BuildRenderTree, so it is rebuilt from EventModels on every render
 * and the component keeps no list state of its own.
 */
using AutoMapper;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.EventDay;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace PeldaNia.Client.Shared
{
	public partial class EventsList : ComponentBase
	{
		[Inject] private NavigationManager Navigation { get; set; }
		[Inject] private IMapper Mapper { get; set; }
		[Inject] private PersistService Persist { get; set; }
		[Inject] private ApiClient Api { get; set; }
        
        /// <summary>
        /// Defaults to an empty list so that, until the parent supplies one, the render loop draws
        /// nothing.
        /// </summary>
        [Parameter] public List<EventDayCalendarModel> EventModels { get; set; } = new List<EventDayCalendarModel>();

        protected override async Task OnInitializedAsync()
        {
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            for (int index = 0; index < EventModels.Count; index++)
            {
                // Declared inside the loop body so each row's click lambda captures its own model
                // instead of a variable shared by all rows.
                var model = EventModels[index];
                // Even indexes get the light background and odd ones get none, so rows alternate:
                // indexes 0 and 2 are shaded, 1 and 3 are not.
                string rowClass = index % 2 == 0 ? "bg-light" : "";

                // Sequence numbers are fixed literals rather than running counters, as Blazor's
                // render diffing expects, and each pass of the loop reuses the same numbers for
                // the same positions.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "container mb-2 px-4");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row align-items-center border pt-2 pb-2 " + rowClass);
                builder.AddAttribute(4, "role", "button");
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // The event id goes in the path and the day id in the query, so event 12 and
                    // day 5 give /register/12?day=5, and a null Event leaves the path segment
                    // empty.
                    Navigation.NavigateTo($"/register/{model.Event?.Id}?day={model.Id}");
                }));

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-sm-4 align-middle text-center text-sm-start");
                // BannerImageUri wins when set, otherwise BannerUri is used, and with neither (or
                // no Config) the column div is still emitted empty so the row keeps its first grid
                // column.
                if (model.Config?.BannerImageUri != null)
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "featured-image");
                    builder.OpenElement(10, "img");
                    builder.AddAttribute(11, "src", model.Config?.BannerImageUri);
                    builder.AddAttribute(12, "class", "img-fluid");
                    builder.AddAttribute(13, "alt", model.Config.BannerAltTag);
                    builder.AddAttribute(14, "width", "320px");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (model.Config?.BannerUri != null)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "featured-image");
                    builder.OpenElement(17, "img");
                    builder.AddAttribute(18, "src", model.Config.BannerUri);
                    builder.AddAttribute(19, "class", "img-fluid");
                    builder.AddAttribute(20, "alt", model.Config.BannerAltTag);
                    builder.AddAttribute(21, "width", "320px");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                // Literal whitespace between the columns, matching the text nodes that markup
                // would contain.
                builder.AddMarkupContent(22, "\r\n            ");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col-sm-5 pt-1 text-black font-weight-bold text-center text-sm-start");
                builder.AddContent(25, model.Event.Name);
                builder.AddMarkupContent(26, "\r\n                ");
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "text-body small");
                builder.AddContent(29, model.Event.City);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(30, "\r\n            ");

                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "col-sm-3 font-weight-bold text-center text-sm-start");
                // Formatted with the current culture's short date pattern, as stored, with no
                // time-zone conversion.
                builder.AddContent(33, model.EventDayUtc.ToShortDateString());
                builder.CloseElement();

                // Closes the row div and then the outer container div opened at the start of this
                // pass.
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
