/*
 * Wraps ChildContent in an element that reveals a popup span holding Text when the pointer hovers
 * over it. An inline style block defines the wrapper and two placements: "top" puts the popup
 * above the content and "side" puts it beside the content. Location picks the placement by being
 * appended to "tooltip-", and Color adds one more class to the popup span.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace PeldaNia.Client.Shared
{
    public partial class Tooltip : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public string Text { get; set; }
        [Parameter]
        public string Location { get; set; }
        [Parameter]
        public string Color { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The style block is written with each instance; the popup is hidden by the placement
            // rules and shown by the :hover rule, with no script involved.
            __builder.AddMarkupContent(0, "<style>\r\n    .tooltip-wrapper\r\n    {\r\n        position: relative;\r\n        display: inline-block;\r\n        border-bottom: 1px dotted #ccc2a4;\r\n        cursor: help;\r\n    }\r\n\r\n    div.tooltip-top span {\r\n        visibility: hidden;\r\n        position: absolute;\r\n        width: 260px;\r\n        bottom: 100%;\r\n        left: 50%;\r\n        margin-left: -112px;\r\n        background-color: #fff3cd;\r\n        color: #856404;\r\n        text-align: left;\r\n        font-size: 12px;\r\n        padding: 8px 4px;\r\n        border-radius: 6px;\r\n        z-index: 1;\r\n        border-width: 1px;\r\n        border-style: solid;\r\n        border-color: #856404;\r\n    }\r\n\r\n    div.tooltip-side span {\r\n        visibility: hidden;\r\n        position: absolute;\r\n        width: 260px;\r\n        bottom: -10px;\r\n        left: 50%;\r\n        margin-left: 12px;\r\n        background-color: #fff3cd;\r\n        color: #856404;\r\n        text-align: left;\r\n        font-size: 12px;\r\n        padding: 8px 4px;\r\n        border-radius: 6px;\r\n        z-index: 1;\r\n        border-width: 1px;\r\n        border-style: solid;\r\n        border-color: #856404;\r\n    }\r\n\r\n     /*div.tooltip-wrapper span::after {\r\n            content: \"\";\r\n            position: absolute;\r\n            top: 100%;\r\n            left: 50%;\r\n            margin-left: -5px;\r\n            border-width: 5px;\r\n            border-style: solid;\r\n            border-color: #ffeeba transparent transparent transparent;\r\n     }*/\r\n\r\n    .tooltip-wrapper:hover span {\r\n        visibility: visible;\r\n    }\r\n</style>\r\n\r\n");
            __builder.OpenElement(1, "div");
            // Location "top" gives "tooltip-wrapper tooltip-top"; a value matching neither rule,
            // such as null, gives a class with no hidden or positioning rule, so the span is shown
            // inline.
            __builder.AddAttribute(2, "class", "tooltip-wrapper tooltip-" + Location);
            __builder.OpenElement(3, "span");
            // An empty or null Color leaves just "content " with a trailing space.
            __builder.AddAttribute(4, "class", "content " + (!string.IsNullOrEmpty(Color) ? Color : string.Empty));
            __builder.AddAttribute(5, "id", "spanText");
            // The cast makes Text render as HTML, so tags such as the <br /> lines sent by
            // SubscriptionPricingSchedule become real line breaks instead of escaped text.
            __builder.AddContent(6, (MarkupString)Text);
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\r\n    ");
            // The child content sits inside the same wrapper as the span, so hovering it reveals
            // the popup.
            __builder.AddContent(8, ChildContent);
            __builder.CloseElement();
        }
    }
}
