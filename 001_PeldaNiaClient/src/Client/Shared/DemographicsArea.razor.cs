/*
 * Renders the questions assigned to one named area as rows of at most four questions each, placing
 * every question in a DemographicsElement bound to its entry in the shared Responses list. When a
 * question has no entry yet, a new response is created and added to that list. The answer types of
 * the question whose area is the global one are looked up whenever the model is set up and are
 * passed to every element. Element changes are passed straight to the parent's OnChanged. Validate
 * then reports each invalid response of this area to a CustomValidation, using the matching
 * question's message.
 */
using AutoMapper;

using PeldaNia.Client.Models;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Questions;
using PeldaNia.Domain.Models.User;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Claims;
using System.Text.Json;

namespace PeldaNia.Client.Shared
{
    public class DemographicsArea : ComponentBase
    {
        [Inject]
        private IMapper Mapper { get; set; }
        [Inject]
        private DemographicsContext DemographicsContext { get; set; }

        [Parameter]
        public QuestionsEnvelopeModel Model { get; set; } = new QuestionsEnvelopeModel();

        /// <summary>
        /// Holds the question whose AreaName equals the GLOBAL area name; when there is none, it
        /// falls back to an empty QuestionModel so its AnswerTypes can still be passed to elements.
        /// </summary>
        private QuestionModel? _globalArea = new QuestionModel();

        [Parameter]
        public string AreaName { get; set; }

        [Parameter]
        public string AreaTitle { get; set; }

        [Parameter]
        public List<QuestionAnswerResponseModel> Responses { get; set; }

        [Parameter]
        public Func<string, string, QuestionModel, QuestionAnswerTypeModel, bool, Task> OnChanged { get; set; }

        private List<QuestionAnswerResponseModel> _answers = new List<QuestionAnswerResponseModel>();

        protected override Task OnInitializedAsync()
        {
            SetupModel();

            return base.OnInitializedAsync();
        }

        protected override Task OnParametersSetAsync()
        {
            // Setup runs again on every parameter update so that _globalArea follows a newly
            // supplied Model rather than the one seen at initialization.
            SetupModel();
            StateHasChanged();

            return base.OnParametersSetAsync();
        }

        private void SetupModel()
        {
            // A null Model is replaced with an empty envelope so the lookups here and in rendering
            // can read Model.Questions.
            if (Model == null)
            {
                Model = new QuestionsEnvelopeModel();
            }

            _globalArea = Model.Questions.FirstOrDefault(c => c.AreaName == $"{QuestionNamedArea.GLOBAL}") ?? new QuestionModel();
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Only questions whose AreaName matches this component's AreaName are shown; the title
            // is rendered only when at least one such question exists.
            var questions = Model.Questions.Where(c => c.AreaName == this.AreaName).ToArray();
            Console.WriteLine($"Area: {this.AreaName}, Question Count: {questions.Count()}");
            int placedCount = 0;
            int row = 0;
            if (!string.IsNullOrEmpty(this.AreaTitle) && questions.Any())
            {
                __builder.OpenElement(0, "h4");
                __builder.AddContent(1, this.AreaTitle);
                __builder.CloseElement();
            }
            // Rows are scanned from 0 upward until the number of questions counted reaches the
            // area's total. A row number with no questions adds nothing and emits no markup, so
            // rows 0 and 2 with nothing in row 1 render as two consecutive rows.
            while (placedCount < questions.Length)
            {
                var screenQuestions = questions.Where(c => c.Row == row)
                    .OrderBy(c => c.Column)
                    .Take(4).ToArray();
                // Splits the 12-column grid evenly among the questions shown in the row, for
                // example 3 questions each get 4 and 4 questions each get 3; the zero check avoids
                // dividing by zero for an empty row.
                var columnPortion = 12 / (screenQuestions.Length == 0 ? 1 : screenQuestions.Length);
                if (screenQuestions.Length > 0)
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", "row form-group");
                    foreach (var question in screenQuestions)
                    {
                        // Responses are matched by QuestionId. A missing one is created and added
                        // to the parent's list during rendering, so after the first render every
                        // displayed question has an entry.
                        var response = Responses.FirstOrDefault(c => c.QuestionId == question.Id);
                        if (response == null)
                        {
                            response = new QuestionAnswerResponseModel { QuestionId = question.Id, AreaName = this.AreaName };
                            this.Responses.Add(response);
                        }
                        // The area is stamped on every response, existing or new, because Validate
                        // selects responses by AreaName.
                        response.AreaName = this.AreaName;

                        __builder.OpenComponent<DemographicsElement>(4);
                        __builder.AddAttribute(5, "QuestionModel", question);
                        __builder.AddAttribute(6, "ColumnPortion", columnPortion);
                        __builder.AddAttribute(7, "GlobalAnswerTypeModels", _globalArea.AnswerTypes);
                        __builder.AddAttribute(8, "ResponseModel", response);
                        __builder.AddAttribute(9, "Responses", Responses);
                        __builder.AddAttribute(10, "OnChanged", OnChangedHandler);
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
                // Counts all questions at this row, including any beyond the four taken for
                // display, so the loop still ends even though those extra questions are never
                // rendered.
                placedCount += questions.Count(c => c.Row == row);
                row += 1;
            }
        }

        private Task OnChangedHandler(string oldValue, string newValue, QuestionModel question, QuestionAnswerTypeModel answerType, bool isValid)
        {
            return OnChanged(oldValue, newValue, question, answerType, isValid);
        }

        /// <summary>
        /// Returns true only when no response tagged with this area is invalid. Each invalid
        /// response gets an error bound to its ResponseText field, with the message of the question
        /// sharing its QuestionId, or null if no question matches.
        /// </summary>
        public bool Validate(CustomValidation validation)
        {
            var responses = Responses.Where(c => c.AreaName == this.AreaName && !c.IsValid).ToArray();

            Console.WriteLine($"***********************{responses.Count()} - {this.Responses.Count}");
            foreach (var response in responses)
            {
                var question = this.Model.Questions.FirstOrDefault(c => c.Id == response.QuestionId);
                validation.AddError(new FieldIdentifier(response, nameof(response.ResponseText)), question?.ValidationMessage);
                Console.WriteLine(question?.ValidationMessage);
            }
            return !responses.Any();
        }
    }
}
