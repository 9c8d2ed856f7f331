/*
 * Implements a searchable charity picker: a text input whose dropdown list is filled from the
 * Charities parameter and narrowed as the user types. The selection is held in selectedCharityId
 * and selectedCharityName, and _gfrCharities being non-null is what makes the option list render.
 * Choosing an option, or leaving the input after emptying it, reports the current id and name to
 * the parent through OnGfrDropdownUpdate. When the parent passes a CharityId, OnParametersSetAsync
 * looks up its name and, if that charity is not in Charities, resets the selection and tells the
 * parent.
 */
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.GoFundraise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace PeldaNia.Client.Shared
{
	public partial class GfrDropdown : ComponentBase
	{
		[Inject] private NavigationManager Navigation { get; set; }
		/// <summary>
		/// Options currently shown: null hides the list entirely, while an empty list shows a
		/// single No results row.
		/// </summary>
		private List<GoFundraiseCharityModel> _gfrCharities;
		/// <summary>
		/// Holds a charity id, or -99 when the selection was cleared by emptying the input, or 0
		/// when a parent-supplied charity could not be found.
		/// </summary>
		private decimal selectedCharityId;
		private string? selectedCharityName;
		private string? filter;
		/// <summary>
		/// Inline height style for the options list, computed by ShowList.
		/// </summary>
		private string? optionsHeight;

        [Parameter] public List<GoFundraiseCharityModel> Charities { get; set; }
        [Parameter] public decimal? CharityId { get; set; }
        [Parameter] public string Label { get; set; }
		[Parameter] public string? SubText { get; set; }
        /// <summary>
        /// Receives the selected id and name whenever the selection is reported; the component
        /// awaits it directly.
        /// </summary>
        [Parameter] public Func<decimal, string, Task> OnGfrDropdownUpdate { get; set; }

		private string placeholderText = "Select a charity";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "h1");
            builder.AddAttribute(2, "class", "text-left");
            builder.AddContent(3, Label);
            builder.CloseElement();
            builder.CloseElement();

            if (!string.IsNullOrEmpty(SubText))
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "mb-2");
                builder.AddContent(6, SubText);
                builder.CloseElement();
            }

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-12");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "autocomplete");

            builder.OpenElement(13, "input");
            builder.AddAttribute(14, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInput));
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowList));
            builder.AddAttribute(16, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, ClearList));
            builder.AddAttribute(17, "class", "form-control filter");
            builder.AddAttribute(18, "placeholder", placeholderText);
            // Two-way binding: the input displays selectedCharityName, and the change binder
            // writes the typed text back into it.
            builder.AddAttribute(19, "value", BindConverter.FormatValue(selectedCharityName));
            builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, value => { selectedCharityName = value; }, selectedCharityName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();

            // The whole ul is left out while the list is null, which is the closed state.
            if (_gfrCharities != null)
            {
                builder.OpenElement(21, "ul");
                builder.AddAttribute(22, "class", "options");
                builder.AddAttribute(23, "style", optionsHeight);
                builder.AddAttribute(24, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, ClearList));

                if (_gfrCharities.Any())
                {
                    foreach (var gfrCharity in _gfrCharities)
                    {
                        builder.OpenElement(25, "li");
                        builder.AddAttribute(26, "class", "option");
                        builder.AddAttribute(27, "role", "button");
                        // Selection is wired to mousedown rather than click because mousedown
                        // fires before the input's blur, and blur runs ClearList, which nulls
                        // _gfrCharities; a click handler would run after the list is gone and
                        // SelectCharity would not find the option.
                        builder.AddAttribute(28, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, _ => SelectCharity(gfrCharity.Id)));
                        builder.OpenElement(29, "img");
                        builder.AddAttribute(30, "src", gfrCharity?.ImagePath);
                        builder.AddAttribute(31, "class", "px-1");
                        builder.AddAttribute(32, "style", "width:48px; height:auto; ");
                        builder.CloseElement();
                        builder.OpenElement(33, "span");
                        builder.AddAttribute(34, "class", "option-text");
                        builder.AddContent(35, gfrCharity.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                else
                {
                    builder.AddMarkupContent(36, "<li class=\"disabled option\">No results</li>");
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
        }

        protected override async Task OnParametersSetAsync()
        {
            // With no CharityId from the parent, the current selection is left as it is.
            if (CharityId != null)
            {
                selectedCharityId = CharityId.Value;

                // Searches the full Charities list rather than the filtered one, so the lookup
                // works while the dropdown is closed.
                var name = Charities.FirstOrDefault(c => c.Id == CharityId)?.Name;
                
                // reset if selected charity no longer exists
                if (name == null)
                {
                    selectedCharityId = 0;
                    selectedCharityName = null;

                    Console.WriteLine("---> GoFundraise Charity no longer exists. Clearing.");
                    await OnGfrDropdownUpdate(selectedCharityId, selectedCharityName);
                }
                else
                {
                    selectedCharityName = name;
                }
            }

            StateHasChanged();
        }

        private async Task GfrCharityUpdateHandler()
        {
            await OnGfrDropdownUpdate(selectedCharityId, selectedCharityName);
        }

        private async Task HandleInput(ChangeEventArgs e)
        {
            filter = e.Value?.ToString();

            // Matching is a case-insensitive substring test done by upper-casing both sides:
            // typing "cro" becomes "CRO" and keeps a charity named "Red Cross".
            if (filter?.Length >= 1)
            {
                filter = filter.ToUpper();
                _gfrCharities = Charities.Where(c => c.Name.ToUpper().Contains(filter)).ToList();
            }
            else
            {
                // An emptied input closes the list and clears the selection with the -99 marker,
                // which ClearList later reports to the parent on blur.
                _gfrCharities = null;
                selectedCharityName = null;
                selectedCharityId = -99;
			}
        }

        private async Task ShowList()
        {
            _gfrCharities = Charities.ToList();
			placeholderText = "Type to filter charity list";
            // Allows 55px per option up to a 330px cap: 4 charities give height: 220px, while 6 or
            // more give height: 330px.
            optionsHeight = (_gfrCharities.Count * 55) <= 330 ? $"height: {(_gfrCharities.Count * 55)}px;" : "height: 330px;";
        }

        private async Task ClearList()
        {
            // make sure a charity hasn't been selected
            Console.WriteLine($"-----------> {selectedCharityId} {selectedCharityName} <-----------");

            _gfrCharities = null;
            placeholderText = "Select a charity";

            // Only a selection cleared by emptying the input is reported on blur; a chosen charity
            // was already reported by SelectCharity.
            if (selectedCharityId == -99)
            {
                await GfrCharityUpdateHandler();
            }
        }

        private async Task ClearInput()
        {
            selectedCharityName = null;
            selectedCharityId = -99;
            _gfrCharities = null;
            placeholderText = "Select a charity";
        }

        private async Task SelectCharity(decimal id)
        {
            selectedCharityId = id;
            // First relies on the id being in the currently shown list, which holds because the id
            // comes from one of the rendered options.
            selectedCharityName = _gfrCharities.First(c => c.Id.Equals(selectedCharityId)).Name;
            // Nulling the list closes the dropdown before the parent is notified.
            _gfrCharities = null;

            await GfrCharityUpdateHandler();
        }
    }
}
