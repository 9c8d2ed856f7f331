/*
 * Describes a product offered in an order, with price, disabled flag, quantity counters, age
 * limits and an optional category.
 */
using PeldaNia.Domain.Models.Product;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Order
{
    public class ProductModel
    {
        #region bound block
        [JsonPropertyName("id")]
        public int Id { get; set; }          
        /// <summary>
        /// Name, MinAge, MaxAge and Category carry no JSON name, unlike the rest of the bound
        /// block.
        /// </summary>
        public string Name { get; set; }
        [JsonPropertyName("price")]
        public decimal Price { get; set; }
        [JsonPropertyName("isDisabled")]
        public bool IsDisabled { get; set; }
        [JsonPropertyName("accumulatedQuantity")]
        public int? AccumulatedQuantity { get; set; }
        [JsonPropertyName("soldQuantity")]
        public int? SoldQuantity { get; set; }
        public int? MinAge { get; set; }
        public int? MaxAge { get; set; }
        #endregion
        public ProductCategoryModel? Category { get; set; }

    }
}
