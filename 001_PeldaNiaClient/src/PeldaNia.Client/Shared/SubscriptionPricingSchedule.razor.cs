/*
 * Renders table rows for a subscription payment plan: the first payment as the amount due today
 * and, when more payments follow, a tooltip that lists each later installment with its date and
 * its amount including fees. Nothing is rendered when the schedule or its payment list is null or
 * empty. The output is two rows, the second an empty spacer, meant to go inside the caller's table
 * body.
 */
using PeldaNia.Domain.Models.Pricing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;

namespace PeldaNia.Client.Shared
{
    public partial class SubscriptionPricingSchedule : ComponentBase
    {
        [Parameter]
        public PricingSubscriptionPaymentScheduleModel Schedule { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // All three checks must pass before any row is written, so a null schedule, a null
            // list or an empty list renders nothing.
            if (Schedule != null
                && Schedule.Payments != null
                && Schedule.Payments.Any())
            {
                string payments = string.Empty;
                // Index 0 is the amount due today, so only payments from index 1 onward go into
                // the tooltip text.
                if (Schedule.Payments.Count() > 1)
                {
                    for (int i = 1; i < Schedule.Payments.Count(); i++)
                    {
                        // Each line adds the fee to the amount, for example 50 + 1.75 gives
                        // "$51.75 due on " followed by the date, written in the current culture's
                        // short date format.
                        string amount = $"{Schedule.Payments[i].TotalAmount + Schedule.Payments[i].TotalFeeAmount:0.00}";
                        payments += $"${amount} due on {Schedule.Payments[i].PaymentDateUtc.ToShortDateString()}<br />";
                    }
                }

                __builder.OpenElement(0, "tr");
                {
                    __builder.OpenElement(1, "td");
                    __builder.AddMarkupContent(2, "<strong>Due today w/ payment plan</strong>");
                    // A one-payment schedule leaves the string empty, so the tooltip and its
                    // parentheses are left out.
                    if (!string.IsNullOrEmpty(payments))
                    {
                        __builder.AddMarkupContent(3, "<span>&nbsp;(</span>\r\n                ");
                        __builder.OpenComponent<Tooltip>(4);
                        __builder.AddAttribute(5, "Location", "top");
                        // Each line ends in a <br /> tag, and Tooltip renders Text as markup, so
                        // every installment shows on its own line.
                        __builder.AddAttribute(6, "Text", payments);
                        __builder.AddAttribute(7, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
                        {
                            __builder2.AddMarkupContent(8, "<small class=\"text-primary\">Remaining Payments</small>");
                        }));
                        __builder.CloseComponent();
                        __builder.AddMarkupContent(9, "\r\n                ");
                        __builder.AddMarkupContent(10, "<span>)</span>");
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(11, "\r\n        ");
                    __builder.OpenElement(12, "td");
                    __builder.AddAttribute(13, "class", "amount");
                    __builder.AddMarkupContent(14, "<span class=\"currency-symbol\">$</span>");
                    // Shows the first payment's TotalAmount alone, formatted to two decimals.
                    __builder.AddContent(15, $"{Schedule.Payments[0].TotalAmount:0.00}");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(16, "\r\n    ");
                // Empty spacer row that adds padding below the plan line.
                __builder.AddMarkupContent(17, "<tr><td colspan=\"2\" class=\"pb-2\"></td></tr>");
            }
        }
    }
}
