/*
 * Renders one survey question as a checklist, dropdown, radio group, text area, text or number
 * input, or an hour and minute pair of selects, picking the control from the first answer type of
 * the question or, when the question has none, of the global answer types in its group. DOM events
 * flow into SaveAsync or the hour and minute handlers, which write into the shared ResponseModel
 * (and, for checklists, into the Responses list), rerun Validate and pass old text, new text,
 * question, answer type and validity to the OnChanged callback. OnInitializedAsync seeds validity,
 * OldText and the time parts, and subscribes to the cascading EditContext's validation requests,
 * which Dispose removes again. Validate writes ResponseModel.IsValid, while RenderValidation reads
 * the component's own IsValid, which is set only where a caller copies Validate's result into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PeldaNia.Domain.Models.Questions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace PeldaNia.Client.Shared
{
    public class DemographicsElement : ComponentBase, IDisposable
    {
        /// <summary>
        /// Expected from an enclosing form: OnInitializedAsync and Dispose dereference it with no
        /// null check.
        /// </summary>
        [CascadingParameter] EditContext CurrentEditContext { get; set; }
        [Parameter] public QuestionModel QuestionModel { get; set; }
        /// <summary>
        /// Fallback pool of answer types, used when the question has none of its own (filtered by
        /// Group equal to GlobalGroup) and for minute options and minute lookups in time questions.
        /// </summary>
        [Parameter] public IEnumerable<QuestionAnswerTypeModel> GlobalAnswerTypeModels { get; set; }
        /// <summary>
        /// The response this control edits in place; renders and handlers mutate it directly, so
        /// the parent sees every change through the same reference.
        /// </summary>
        [Parameter] public QuestionAnswerResponseModel ResponseModel { get; set; }
        /// <summary>
        /// Responses of the whole form; checklists read it to decide which boxes are ticked and add
        /// or remove one entry per ticked box.
        /// </summary>
        [Parameter] public List<QuestionAnswerResponseModel> Responses { get; set; }
        /// <summary>
        /// Inserted into a Bootstrap column class, e.g. 6 gives "col-md-6".
        /// </summary>
        [Parameter] public int ColumnPortion { get; set; }
        /// <summary>
        /// Called as (old text, new text, question, answer type, validity) after a save; it is
        /// invoked without a null check.
        /// </summary>
        [Parameter] public Func<string, string, QuestionModel, QuestionAnswerTypeModel, bool, Task> OnChanged { get; set; }

        /// <summary>
        /// Text of the chosen hour and minute, joined as "hours:minutes" into ResponseText and also
        /// parsed with Convert.ToInt32, so they have to hold numeric text; defaults are "0" and
        /// "00".
        /// </summary>
        string TimeRangeHours { get; set; }
        string TimeRangeMinutes { get; set; }

        /// <summary>
        /// Drives RenderValidation; starts true and changes only where Validate's result is
        /// assigned to it, so OnParametersSetAsync updates ResponseModel.IsValid alone.
        /// </summary>
        bool IsValid { get; set; }

        #region Rendering

        /// <summary>
        /// The question's own answer types take precedence over the global ones; e.g. a question
        /// with no own types and GlobalGroup "X" gets every global type whose Group is "X". The
        /// first type's AnswerType picks the renderer, Dropdown and OpenText share one, and an
        /// empty set renders nothing at all.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var answerTypes = QuestionModel.AnswerTypes.Any()
                ? QuestionModel.AnswerTypes.ToArray()
                : GlobalAnswerTypeModels.Where(c => c.Group == QuestionModel.GlobalGroup).ToArray();

            QuestionAnswerTypeModel answerType = null;
            if (answerTypes.Any())
            {
                answerType = answerTypes.First();
            }

            // A null answerType matches none of the branches below, so no markup is produced.
            if (answerType?.AnswerType == AnswerType.Checklist)
            {
                RenderChecklist(builder, answerTypes);
            }
            else if (answerType?.AnswerType == AnswerType.Dropdown || answerType?.AnswerType == AnswerType.OpenText)
            {
                RenderDropdown(builder, answerTypes, answerType);
            }
            else if (answerType?.AnswerType == AnswerType.MultipleChoice)
            {
                RenderRadios(builder, answerTypes, answerType);
            }
            else if (answerType?.AnswerType == AnswerType.TextArea)
            {
                RenderTextArea(builder, answerType);
            }
            else if (answerType?.AnswerType == AnswerType.Text)
            {
                RenderText(builder, answerType);
            }
            else if (answerType?.AnswerType == AnswerType.Time)
            {
                RenderTime(builder, answerTypes);
            }
        }

        /// <summary>
        /// Reserves sequence offsets 0 to 13 above the caller's base, which is why callers continue
        /// at 20; e.g. base 3 uses 3 to 16. The required branch uses base to base+3 and the
        /// optional one base+4 to base+6, so the diff sees distinct frames when IsRequired flips. A
        /// null forId omits the "for" attribute, as for legends.
        /// </summary>
        void RenderHeading(RenderTreeBuilder builder, int sequence, string elementName, string forId)
        {
            if (QuestionModel.IsRequired)
            {
                builder.OpenElement(sequence, elementName);
                if (forId != null)
                {
                    builder.AddAttribute(sequence + 1, "for", forId);
                }
                builder.AddContent(sequence + 2, QuestionModel.Text);
                // Appended after the question text to mark it as required.
                builder.AddContent(sequence + 3, " *");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(sequence + 4, elementName);
                if (forId != null)
                {
                    builder.AddAttribute(sequence + 5, "for", forId);
                }
                builder.AddContent(sequence + 6, QuestionModel.Text);
                builder.CloseElement();
            }

            if (QuestionModel.SubText != null)
            {
                builder.OpenElement(sequence + 7, "div");
                builder.AddAttribute(sequence + 8, "class", "text-body small mb-2");
                builder.AddContent(sequence + 9, "- ");
                builder.AddContent(sequence + 10, QuestionModel.SubText);
                builder.CloseElement();
            }

            if (QuestionModel.Description != null)
            {
                builder.OpenElement(sequence + 11, "div");
                builder.AddAttribute(sequence + 12, "class", "text-body");
                // The cast makes Blazor insert Description as raw HTML instead of encoded text.
                builder.AddContent(sequence + 13, (MarkupString)QuestionModel.Description);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Shows the question's ValidationMessage only while the component's IsValid is false, not
        /// ResponseModel.IsValid.
        /// </summary>
        void RenderValidation(RenderTreeBuilder builder, int sequence)
        {
            if (!IsValid)
            {
                builder.OpenElement(sequence, "span");
                builder.AddAttribute(sequence + 1, "class", "validation-error");
                builder.AddAttribute(sequence + 2, "style", "color:#ff0000; text-align:right;");
                builder.AddContent(sequence + 3, QuestionModel.ValidationMessage);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// One checkbox per Checklist answer type; ids combine the type name, question id and
        /// answer type id, while the name is shared per question. Ticked state is not kept locally
        /// but recomputed each render from whether Responses holds an entry for this question with
        /// that answer type id.
        /// </summary>
        void RenderChecklist(RenderTreeBuilder builder, QuestionAnswerTypeModel[] answerTypes)
        {
            var checks = answerTypes.Where(c => c.AnswerType == AnswerType.Checklist).ToArray();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion} form-check");
            builder.OpenElement(2, "fieldset");
            RenderHeading(builder, 3, "legend", null);

            foreach (var check in checks)
            {
                var checkId = $"{check.Name}-{QuestionModel.Id}-{check.Id}";
                var checkName = $"{check.Name}-{QuestionModel.Id}";

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "custom-control custom-checkbox");
                builder.OpenElement(22, "input");
                builder.AddAttribute(23, "type", "checkbox");
                builder.AddAttribute(24, "id", checkId);
                builder.AddAttribute(25, "name", checkName);
                // For a checkbox the change value is a bool, which SaveAsync tests with "is true"
                // and "is false".
                builder.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SaveAsync(check, e.Value)));
                builder.AddAttribute(27, "class", "custom-control-input");
                builder.AddAttribute(28, "checked", Responses.Any(c => c.QuestionId == QuestionModel.Id && c.AnswerTypeId == check.Id));
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n                    ");
                builder.OpenElement(29, "label");
                builder.AddAttribute(30, "class", "custom-control-label");
                builder.AddAttribute(31, "for", checkId);
                builder.AddContent(32, check.Text);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            RenderValidation(builder, 40);
            builder.CloseElement();
        }

        /// <summary>
        /// Options are the Dropdown and OpenText types in the first type's Group, ordered by
        /// DisplayOrder and then Text; e.g. (1, "Zulu"), (1, "Alpha"), (2, "Beta") list as Alpha,
        /// Zulu, Beta. A leading placeholder option carries the value -1.
        /// </summary>
        void RenderDropdown(RenderTreeBuilder builder, QuestionAnswerTypeModel[] answerTypes, QuestionAnswerTypeModel answerType)
        {
            var options = answerTypes
                .Where(c => (c.AnswerType == AnswerType.Dropdown || c.AnswerType == AnswerType.OpenText) && c.Group == answerType.Group)
                .OrderBy(c => c.DisplayOrder)
                .ThenBy(c => c.Text);
            // Holds the AnswerType of the first OpenText option, or the enum default when there is
            // none, so it equals OpenText only when such an option exists, which enables the extra
            // details box below.
            var extraAnswerType = options.Where(c => c.AnswerType == AnswerType.OpenText)
                .Select(a => a.AnswerType)
                .FirstOrDefault();
            var selectId = $"{answerType.Name}-{QuestionModel.Id}";
            var selectName = $"{answerType.Name}-{QuestionModel.Id}";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion}");
            RenderHeading(builder, 2, "label", selectId);

            builder.OpenElement(20, "select");
            builder.AddAttribute(21, "class", "form-select");
            builder.AddAttribute(22, "id", selectId);
            builder.AddAttribute(23, "name", selectName);
            // The option value is converted to int and looked up across all answer types; the
            // placeholder's -1 matches nothing unless an answer type has Id -1, so SaveAsync gets
            // null and takes its clearing branch.
            builder.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => SaveAsync(answerTypes.FirstOrDefault(c => c.Id == Convert.ToInt32(e.Value)), null)));

            builder.OpenElement(25, "option");
            builder.AddAttribute(26, "selected");
            builder.AddAttribute(27, "value", "-1");
            builder.AddContent(28, QuestionModel.PlaceholderText);
            builder.CloseElement();

            foreach (var option in options)
            {
                // An option is preselected only when it matches the saved AnswerTypeId.
                if (ResponseModel is not null && option.Id == ResponseModel.AnswerTypeId)
                {
                    builder.OpenElement(30, "option");
                    builder.AddAttribute(31, "selected");
                    builder.AddAttribute(32, "value", option.Id);
                    builder.AddAttribute(33, "bind-value", option.Id);
                    builder.AddContent(34, option.Text);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(35, "option");
                    builder.AddAttribute(36, "value", option.Id);
                    builder.AddContent(37, option.Text);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();

            // The details row is hidden while HideResponseExtra is true; SaveAsync clears the flag
            // when an OpenText option is picked and sets it for other choices.
            if (extraAnswerType == AnswerType.OpenText)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "row");
                builder.AddAttribute(42, "hidden", HideResponseExtra);
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "col");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "form-group");
                builder.OpenComponent<InputText>(47);
                builder.AddAttribute(48, "class", "form-control");
                builder.AddAttribute(49, "placeholder", "Add more details");
                builder.AddAttribute(50, "Value", ResponseModel.ResponseExtra);
                // Typing only updates ResponseExtra; it neither calls SaveAsync nor OnChanged, so
                // the parent sees the extra text only through the shared ResponseModel.
                builder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                {
                    ResponseModel.ResponseExtra = value;
                }));
                builder.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => ResponseModel.ResponseExtra));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            RenderValidation(builder, 60);
            builder.CloseElement();
        }

        /// <summary>
        /// Radios are limited to the first answer type's Group when GlobalGroup is empty, otherwise
        /// to GlobalGroup. A radio is shown as checked when its Text equals ResponseText, so the
        /// match is by text rather than by id.
        /// </summary>
        void RenderRadios(RenderTreeBuilder builder, QuestionAnswerTypeModel[] answerTypes, QuestionAnswerTypeModel answerType)
        {
            var radios = answerTypes.Where(c => c.AnswerType == AnswerType.MultipleChoice).ToArray();
            Console.WriteLine("GlobalGroup: " + QuestionModel.GlobalGroup);
            if (string.IsNullOrEmpty(QuestionModel.GlobalGroup))
            {
                radios = radios.Where(c => c.Group == answerType.Group).ToArray();
            }
            else
            {
                radios = radios.Where(c => c.Group == QuestionModel.GlobalGroup).ToArray();
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion}");
            builder.OpenElement(2, "fieldset");
            RenderHeading(builder, 3, "legend", null);

            foreach (var radio in radios)
            {
                var radioName = $"{radio.Name}-{QuestionModel.Id}";
                var radioId = $"{radio.Name}-{QuestionModel.Id}-{radio.Id}";

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "custom-control custom-radio");
                builder.OpenElement(22, "input");
                builder.AddAttribute(23, "type", "radio");
                builder.AddAttribute(24, "name", radioName);
                builder.AddAttribute(25, "id", radioId);
                builder.AddAttribute(26, "value", radio.Text);
                builder.AddAttribute(27, "class", "custom-control-input");
                // Non-checklist saves ignore the value argument, so null is passed.
                builder.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SaveAsync(radio, null)));
                if (radio.Text == ResponseModel.ResponseText)
                {
                    builder.AddAttribute(29, "checked");
                }
                builder.CloseElement();
                builder.OpenElement(30, "label");
                builder.AddAttribute(31, "class", "custom-control-label");
                builder.AddAttribute(32, "for", radioId);
                builder.AddContent(33, radio.Text);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            RenderValidation(builder, 40);
            builder.CloseElement();
        }

        /// <summary>
        /// Saving takes two steps: the change binder copies the typed text into ResponseText, and
        /// blur calls SaveAsync, which compares against OldText to decide whether to report. The id
        /// and name both equal the answer type's Name.
        /// </summary>
        void RenderTextArea(RenderTreeBuilder builder, QuestionAnswerTypeModel answerType)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion}");
            RenderHeading(builder, 2, "label", answerType.Name);

            builder.OpenElement(20, "textarea");
            builder.AddAttribute(21, "id", answerType.Name);
            builder.AddAttribute(22, "name", answerType.Name);
            builder.AddAttribute(23, "class", "form-control");
            builder.AddAttribute(24, "value", ResponseModel.ResponseText);
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => ResponseModel.ResponseText = value, ResponseModel.ResponseText));
            builder.AddAttribute(26, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => SaveAsync(answerType, null)));
            builder.CloseElement();

            RenderValidation(builder, 30);
            builder.CloseElement();
        }

        /// <summary>
        /// Sets ResponseType during rendering according to IsNumeric. Numbers bind to
        /// ResponseNumber and SaveAsync later copies them into ResponseText; plain text binds
        /// straight to ResponseText. In both cases the onblur attribute is passed through to the
        /// input element and triggers the save.
        /// </summary>
        void RenderText(RenderTreeBuilder builder, QuestionAnswerTypeModel answerType)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion}");
            RenderHeading(builder, 2, "label", answerType.Name);

            if (QuestionModel.IsNumeric)
            {
                ResponseModel.ResponseType = ResponseType.Number;
                builder.OpenComponent<InputNumber<int?>>(20);
                builder.AddAttribute(21, "class", "form-control");
                builder.AddAttribute(22, "placeholder", QuestionModel.PlaceholderText ?? string.Empty);
                builder.AddAttribute(23, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => SaveAsync(answerType, null)));
                builder.AddAttribute(24, "Value", ResponseModel.ResponseNumber);
                builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) =>
                {
                    ResponseModel.ResponseNumber = value;
                }));
                builder.AddAttribute(26, "ValueExpression", (Expression<Func<int?>>)(() => ResponseModel.ResponseNumber));
                builder.CloseComponent();
            }
            else
            {
                ResponseModel.ResponseType = ResponseType.Text;
                builder.OpenComponent<InputText>(30);
                builder.AddAttribute(31, "class", "form-control");
                builder.AddAttribute(32, "placeholder", QuestionModel.PlaceholderText ?? string.Empty);
                builder.AddAttribute(33, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => SaveAsync(answerType, null)));
                builder.AddAttribute(34, "Value", ResponseModel.ResponseText);
                builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                {
                    ResponseModel.ResponseText = value;
                }));
                builder.AddAttribute(36, "ValueExpression", (Expression<Func<string>>)(() => ResponseModel.ResponseText));
                builder.CloseComponent();
            }

            RenderValidation(builder, 40);
            builder.CloseElement();
        }

        /// <summary>
        /// Parses ResponseText as "hours:minutes" to preselect options; e.g. "7:30" looks up "7"
        /// among the question's own "Hours" types and "30" among its own "Minutes" types, falling
        /// back to any global type with text "30". Text that does not split into exactly two parts,
        /// or parts without a match, leave the id at 0, which preselects nothing unless an answer
        /// type has Id 0.
        /// </summary>
        void RenderTime(RenderTreeBuilder builder, QuestionAnswerTypeModel[] answerTypes)
        {
            var timeTypes = answerTypes.Where(c => c.AnswerType == AnswerType.Time).ToArray();
            var hm = ResponseModel.ResponseText?.Split(':');
            var hoursSelected = 0;
            var minutesSelected = 0;
            ResponseModel.ResponseType = ResponseType.Time;

            if (hm?.Length == 2)
            {
                var answerHour = QuestionModel.AnswerTypes.Where(c => c.Group == "Hours")
                            .FirstOrDefault(c => c.Text == hm[0]);
                var answerMinute = QuestionModel.AnswerTypes.Where(c => c.Group == "Minutes")
                                .FirstOrDefault(c => c.Text == hm[1])
                                    ?? GlobalAnswerTypeModels.FirstOrDefault(c => c.Text == hm[1]);
                if (answerHour is not null)
                {
                    hoursSelected = answerHour.Id;
                }

                if (answerMinute is not null)
                {
                    minutesSelected = answerMinute.Id;
                }
                Console.WriteLine($"hoursSelected={hoursSelected}, minutesSelected={minutesSelected}");
            }

            // Group names come from the text of AnswerTypeGroup.Hours and AnswerTypeGroup.Minutes
            // and are compared with each answer type's Group string.
            var hoursGroup = $"{AnswerTypeGroup.Hours}";
            var minutesGroup = $"{AnswerTypeGroup.Minutes}";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"col-md-{ColumnPortion} pb-3 pb-md-0");
            builder.OpenElement(2, "fieldset");
            RenderHeading(builder, 3, "legend", null);

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-md-6");
            builder.OpenElement(24, "select");
            builder.AddAttribute(25, "class", "form-select");
            // The placeholder's -1 reaches OnHoursChanged, finds no match and resets the hours to
            // "0".
            builder.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnHoursChanged(Convert.ToInt32(e.Value))));
            builder.OpenElement(27, "option");
            builder.AddAttribute(28, "selected");
            builder.AddAttribute(29, "value", "-1");
            builder.AddContent(30, "Hours");
            builder.CloseElement();

            // Sorting by text length before text puts unpadded numbers in numeric order; e.g.
            // "10", "2", "1" become "1", "2", "10".
            var hours = timeTypes.Where(c => c.Group == hoursGroup)
                .OrderBy(c => c.Text.Length)
                .ThenBy(c => c.Text);
            foreach (var hour in hours)
            {
                if (hoursSelected == hour.Id)
                {
                    builder.OpenElement(31, "option");
                    builder.AddAttribute(32, "selected");
                    builder.AddAttribute(33, "value", hour.Id);
                    builder.AddAttribute(34, "bind-value", hour.Id);
                    builder.AddContent(35, hour.Text);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(36, "option");
                    builder.AddAttribute(37, "value", hour.Id);
                    builder.AddContent(38, hour.Text);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n                ");

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "col-md-6");
            builder.OpenElement(42, "select");
            builder.AddAttribute(43, "class", "form-select");
            builder.AddAttribute(44, "style", "text-align:right;");
            builder.AddAttribute(45, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnMinutesChanged(Convert.ToInt32(e.Value))));
            builder.OpenElement(46, "option");
            builder.AddAttribute(47, "selected");
            builder.AddAttribute(48, "value", "-1");
            builder.AddContent(49, "Minutes");
            builder.CloseElement();

            // Minute options come from the question's time types when any sit in the minutes
            // group, otherwise from the global pool, which is filtered only by group and not by
            // AnswerType.
            var minuteSource = timeTypes.Any(c => c.Group == minutesGroup) ? timeTypes : GlobalAnswerTypeModels;
            var minutes = minuteSource.Where(c => c.Group == minutesGroup)
                .OrderBy(c => c.Text.Length)
                .ThenBy(c => c.Text);
            foreach (var minute in minutes)
            {
                if (minutesSelected == minute.Id)
                {
                    builder.OpenElement(50, "option");
                    builder.AddAttribute(51, "selected");
                    builder.AddAttribute(52, "value", minute.Id);
                    builder.AddContent(53, minute.Text);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(54, "option");
                    builder.AddAttribute(55, "value", minute.Id);
                    builder.AddContent(56, minute.Text);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            RenderValidation(builder, 60);
            builder.CloseElement();
        }

        #endregion Rendering

        #region Life Cycles


        /// <summary>
        /// Resets validity to true and OldText to "" so that the first save holding any text counts
        /// as a change; Validate's result is not copied into IsValid here, so the message stays
        /// hidden until a save or a validation request. The saved time is then split back into
        /// TimeRangeHours and TimeRangeMinutes, so changing only the minutes keeps earlier hours;
        /// e.g. "7:30" followed by choosing "45" gives "7:45".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ResponseModel.IsValid = IsValid = true;
            ResponseModel.OldText = "";
            TimeRangeHours = "0";
            TimeRangeMinutes = "00";

            Validate();

            // Subscribed once per instance; Dispose removes the same handler.
            CurrentEditContext.OnValidationRequested += OnValidationRequested;

            var hm = ResponseModel.ResponseText?.Split(':');
            if (hm?.Length == 2)
            {
                var answerHour = QuestionModel.AnswerTypes.Where(c => c.Group == "Hours")
                            .FirstOrDefault(c => c.Text == hm[0]);
                var answerMinute = QuestionModel.AnswerTypes.Where(c => c.Group == "Minutes")
                                .FirstOrDefault(c => c.Text == hm[1])
                                    ?? GlobalAnswerTypeModels.FirstOrDefault(c => c.Text == hm[1]);
                if (answerHour is not null)
                {
                    TimeRangeHours = answerHour.Text;
                }

                if (answerMinute is not null)
                {
                    TimeRangeMinutes = answerMinute.Text;
                }
            }
        }

        /// <summary>
        /// Reruns Validate whenever the parent passes parameters, which refreshes
        /// ResponseModel.IsValid but not the component's IsValid, then requests a rerender.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            Validate();
            StateHasChanged();

        }

        /// <summary>
        /// On a form validation request the result is copied into IsValid, which makes
        /// RenderValidation show the message for an invalid answer.
        /// </summary>
        void OnValidationRequested(object sender, ValidationRequestedEventArgs e)
        {
            IsValid = Validate();
        }

        public void Dispose() => CurrentEditContext.OnValidationRequested -= OnValidationRequested;

        #endregion Life Cycles

        #region Events
        /// <summary>
        /// Looks the id up among the question's own "Hours" types, then anywhere in the global
        /// pool; the placeholder or an unknown id yields null and the hours fall back to "0".
        /// </summary>
        async Task OnHoursChanged(int value)
        {
            var answerHour = QuestionModel.AnswerTypes.Where(c => c.Group == "Hours")
                            .FirstOrDefault(c => c.Id == value)
                            ?? GlobalAnswerTypeModels.FirstOrDefault(c => c.Id == value);
            TimeRangeHours = answerHour?.Text ?? "0"; // the placeholder leaves no hours chosen
            Console.WriteLine("Hours=" + answerHour?.Text);

            await OnTimeSpanChanged(answerHour);
        }

        async Task OnMinutesChanged(int value)
        {
            var answerMinute = QuestionModel.AnswerTypes.Where(c => c.Group == "Minutes")
                                 .FirstOrDefault(c => c.Id == value)
                                 ?? GlobalAnswerTypeModels.FirstOrDefault(c => c.Id == value);
            TimeRangeMinutes = answerMinute?.Text ?? "00"; // the placeholder leaves no minutes chosen
            Console.WriteLine("Minutes=" + answerMinute?.Text);


            await OnTimeSpanChanged(answerMinute);
        }

        /// <summary>
        /// Task.Yield returns control to the caller before the rest runs as a continuation. The
        /// parts are joined as text and also parsed into ResponseTime; e.g. "7" and "05" give
        /// "7:05" and 07:05:00. AnswerTypeId records whichever part changed last, or 0 for a
        /// placeholder. Unlike SaveAsync, OnChanged is called even when the text is unchanged.
        /// </summary>
        async Task OnTimeSpanChanged(QuestionAnswerTypeModel answerType)
        {
            await Task.Yield();
            var oldText = ResponseModel.OldText;
            ResponseModel.ResponseText = TimeRangeHours + ":" + TimeRangeMinutes;
            ResponseModel.OldText = ResponseModel.ResponseText;
            ResponseModel.AnswerTypeId = answerType?.Id ?? 0;
            ResponseModel.ResponseTime = new TimeSpan(Convert.ToInt32(TimeRangeHours), Convert.ToInt32(TimeRangeMinutes), 0);

            IsValid = Validate();

            await OnChanged(oldText, ResponseModel.ResponseText, QuestionModel, answerType, IsValid);
        }

        /// <summary>
        /// Starts true on each new instance, so the details box is hidden until an OpenText option
        /// is chosen.
        /// </summary>
        private bool HideResponseExtra { get; set; } = true;

        /// <summary>
        /// Takes one of three paths by answer type: checklists keep one Responses entry per ticked
        /// box, OpenText reveals the details box, and the remaining types copy their value into
        /// ResponseText. A null answer type comes from the dropdown placeholder; it records the
        /// placeholder text as OldText and reports a null new text with validity false, only once
        /// until another choice changes OldText.
        /// </summary>
        async Task SaveAsync(QuestionAnswerTypeModel answerType, object value = null)
        {
            if (answerType is not null)
            {
                if (answerType.AnswerType == AnswerType.Checklist)
                {
                    // The snapshot is taken before any change, while TickedText queries Responses
                    // afresh, so oldText and the text reported afterwards differ; e.g. "Red, Blue"
                    // becomes "Red, Blue, Green" after ticking Green.
                    var checks = Responses.Where(c => c.QuestionId == QuestionModel.Id).ToArray();
                    string TickedText() => string.Join(", ", Responses.Where(c => c.QuestionId == QuestionModel.Id && c.ResponseText != null).Select(c => c.ResponseText));
                    var oldText = TickedText();
                    var check = checks.FirstOrDefault(c => c.AnswerTypeId == answerType.Id);
                    // Ticking a box that already has a response, or receiving a value that is not
                    // a bool, changes nothing but is still reported below.
                    if (value is true && check is null)
                    {
                        // The question's own response keeps the first ticked box, each further box an answer of its own
                        check = checks.FirstOrDefault(c => c.AnswerTypeId == 0) ?? new QuestionAnswerResponseModel { QuestionId = QuestionModel.Id, AreaName = ResponseModel.AreaName, IsValid = true };
                        (check.AnswerTypeId, check.ResponseText, check.ReferenceTypeId) = (answerType.Id, answerType.Text, QuestionModel.ReferenceTypeId);
                        // The Contains test stops an already listed response from being added a
                        // second time.
                        if (!checks.Contains(check)) Responses.Add(check);
                    }
                    else if (value is false && check == ResponseModel)
                    {
                        // Another ticked box, if any, becomes the question's own response
                        var other = checks.FirstOrDefault(c => c != ResponseModel && c.AnswerTypeId != 0);
                        (ResponseModel.AnswerTypeId, ResponseModel.ResponseText) = (other?.AnswerTypeId ?? 0, other?.ResponseText);
                        // Removing the promoted entry keeps that box counted once, now through
                        // ResponseModel; with no other ticked box ResponseModel ends with
                        // AnswerTypeId 0 and null text.
                        if (other is not null) Responses.Remove(other);
                    }
                    else if (value is false && check is not null)
                    {
                        // Unticking any other box drops its separate response from the list.
                        Responses.Remove(check);
                    }
                    IsValid = Validate();

                    // Reports the joined texts of all ticked boxes, whether or not they changed.
                    await OnChanged(oldText, TickedText(), QuestionModel, answerType, IsValid);
                }
                else if (answerType.AnswerType == AnswerType.OpenText)
                {
                    // ResponseText takes the option's own text; the free text typed into the
                    // details box stays in ResponseExtra.
                    HideResponseExtra = false;
                    ResponseModel.QuestionId = QuestionModel.Id;
                    ResponseModel.AnswerTypeId = answerType.Id;
                    ResponseModel.ResponseText = answerType.Text;
                    var oldText = ResponseModel.OldText;
                    ResponseModel.OldText = ResponseModel.ResponseText;
                    ResponseModel.ReferenceTypeId = QuestionModel.ReferenceTypeId;
                    IsValid = Validate();

                    // Choosing the same option again leaves the text equal to OldText, so nothing
                    // is reported.
                    if (oldText != ResponseModel.ResponseText)
                    {
                        await OnChanged(oldText, ResponseModel.ResponseText, QuestionModel, answerType, IsValid);
                    }
                }
                else
                {
                    HideResponseExtra = true;
                    ResponseModel.QuestionId = QuestionModel.Id;
                    ResponseModel.AnswerTypeId = answerType.Id;
                    // Radios and dropdowns copy the option text; numeric inputs copy the number;
                    // text and text area inputs already wrote ResponseText through their bindings,
                    // so it is left as typed.
                    if (answerType.AnswerType == AnswerType.MultipleChoice || answerType.AnswerType == AnswerType.Dropdown)
                    {
                        ResponseModel.ResponseText = answerType.Text;
                    }
                    else if (QuestionModel.IsNumeric)
                    {
                        // e.g. 42 becomes "42", and null becomes "".
                        ResponseModel.ResponseText = $"{ResponseModel.ResponseNumber}";
                    }
                    var oldText = ResponseModel.OldText;
                    ResponseModel.OldText = ResponseModel.ResponseText;

                    IsValid = Validate();

                    if (oldText != ResponseModel.ResponseText)
                    {
                        await OnChanged(oldText, ResponseModel.ResponseText, QuestionModel, answerType, IsValid);
                    }
                }
            }
            else
            {
                // OldText becomes the placeholder text, so selecting the placeholder twice in a
                // row reports only the first time.
                var oldText = ResponseModel.OldText;
                ResponseModel.OldText = QuestionModel.PlaceholderText;
                if (oldText != QuestionModel.PlaceholderText)
                {
                    await OnChanged(oldText, null, QuestionModel, answerType, false);
                }
            }
        }

        #endregion Events

        #region Validation

        /// <summary>
        /// Applies three rules: a required question needs non-empty text; a positive MaxLength caps
        /// the length (MaxLength 10 rejects 11 characters); and when the question's own first
        /// answer type is Time, "0:0" or "0:00" counts as unanswered. The result goes into
        /// ResponseModel.IsValid and is returned; callers decide whether to copy it into IsValid.
        /// </summary>
        private bool Validate()
        {
            // Reset on each call so that a failure from an earlier call does not persist.
            ResponseModel.IsValid = true;

            if (QuestionModel.IsRequired && string.IsNullOrEmpty(ResponseModel.ResponseText))
            {
                ResponseModel.IsValid = false;
            }

            if (!string.IsNullOrEmpty(ResponseModel.ResponseText))
            {
                if (QuestionModel.MaxLength > 0 && ResponseModel.ResponseText?.Length > QuestionModel.MaxLength)
                {
                    ResponseModel.IsValid = false;
                }
            }

            var answerType = QuestionModel.AnswerTypes.FirstOrDefault();
            if (answerType?.AnswerType == AnswerType.Time)
            {
                if (ResponseModel.ResponseText == "0:0" || ResponseModel.ResponseText == "0:00")
                {
                    ResponseModel.IsValid = false;
                }
            }
            Console.WriteLine($"-- ResponseText={ResponseModel.ResponseText} --");
            Console.WriteLine($"-- IsValid={ResponseModel.IsValid} --");
            return ResponseModel.IsValid;
        }

        #endregion Validation

    }
}
