/*
 * Tells whether a form's WhoRadio choice is the first WhoToRegister entry, so that the person
 * filling in the form registers themself. The three model overloads all share one string test.
 */
using PeldaNia.Client.Models.Pages;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Client.Extensions
{
    // "Me": the person filling in the form registers themself.
    public static class RegistrationExtensions
    {
        public static bool IsMe(this RacerRegistrationUiModel model) => IsMe(model.WhoRadio);

        public static bool IsMe(this RegistrationParticipantDetailsPageModel model) => IsMe(model.WhoRadio);

        public static bool IsMe(this RegistrationParticipantInfoPageModel model) => IsMe(model.WhoRadio);

        /// <summary>
        /// The match is exact and case-sensitive, so a null or empty choice, or any other text,
        /// counts as not Me.
        /// </summary>
        private static bool IsMe(string whoRadio) => whoRadio == ParticipantRegistrationFormValues.WhoToRegister[0];
    }
}
