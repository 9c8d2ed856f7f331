using System.ComponentModel;

namespace PeldaNia.Client.Models.Pages
{
    // Choices offered by the registration forms.
    public class ParticipantRegistrationFormValues
    {
        // Who the person filling in the form registers; the first is themself ("Me").
        public static readonly string[] WhoToRegister = { "Me", "Another adult", "A minor" };

        public enum DOBMonth
        {
            [Description("January")] Jan = 1,
            [Description("February")] Feb,
            [Description("March")] Mar,
            [Description("April")] Apr,
            [Description("May")] May,
            [Description("June")] Jun,
            [Description("July")] Jul,
            [Description("August")] Aug,
            [Description("September")] Sep,
            [Description("October")] Oct,
            [Description("November")] Nov,
            [Description("December")] Dec
        }

        public IEnumerable<int> DOBDay { get; } = Enumerable.Range(1, 31);
    }
}
