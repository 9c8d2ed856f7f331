/*
 * Pairs an order reference with a list of registration summaries, which starts empty; the
 * reference starts null through default.
 */
using PeldaNia.Domain.Models.Registration;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PeldaNia.Domain.Models.Admin;

namespace PeldaNia.Domain.Models.Order
{
    public class OrderSummaryModel
    {
        [JsonPropertyName("orderReference")]
        public string OrderReference { get; set; } = default;

        [JsonPropertyName("registrationSummary")]
        public List<RegistrationSummaryModel> RegistrationSummary { get; set; } = new List<RegistrationSummaryModel>(); 
    }
}
