/*
 * A Blazor component placed inside an EditForm that lets code push custom or server-side error
 * messages into the form's validation state. It owns a ValidationMessageStore bound to the
 * cascaded EditContext. Messages are cleared all at once when validation is requested, and for one
 * field when that field changes. Each add or clear notifies the EditContext so validation messages
 * re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace PeldaNia.Client.Services;

public class CustomValidation : ComponentBase
{
    private ValidationMessageStore messageStore;

    [CascadingParameter]
    private EditContext CurrentEditContext { get; set; }

    protected override void OnInitialized()
    {
        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException(
                $"{nameof(CustomValidation)} requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use " +
                $"{nameof(CustomValidation)} inside an {nameof(EditForm)}.");
        }

        messageStore = new ValidationMessageStore(CurrentEditContext);

        CurrentEditContext.OnValidationRequested += (s, e) =>
            messageStore?.Clear();

        CurrentEditContext.OnFieldChanged += (s, e) =>
            messageStore?.Clear(e.FieldIdentifier);
    }

    public void AddError(FieldIdentifier field, string errorMessage)
    {
        messageStore?.Add(field, errorMessage);
        CurrentEditContext?.NotifyValidationStateChanged();
    }

    public void DisplayErrors(Dictionary<string, List<string>> errors)
    {
        if (CurrentEditContext != null)
        {
            foreach (var err in errors)
            {
                // Field(err.Key) builds a FieldIdentifier on the form's model object, so
                // dictionary keys must match that model's property names for the messages to
                // appear next to fields.
                messageStore?.Add(CurrentEditContext.Field(err.Key), err.Value);
            }

            CurrentEditContext.NotifyValidationStateChanged();
        }
    }

    public void ClearErrors()
    {
        messageStore?.Clear();
        CurrentEditContext?.NotifyValidationStateChanged();
    }
}
