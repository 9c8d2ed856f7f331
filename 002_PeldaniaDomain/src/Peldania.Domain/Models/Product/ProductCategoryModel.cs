using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Product
{
    public class ProductCategoryModel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }
    }
}
