namespace PeldaNia.Domain.Models.PromoCodes
{
    /// <summary>
    /// What a promo code discounts: the whole order, products (races, add-ons) or subscriptions
    /// </summary>
    public enum PromoCodeType
    {
        Orders = 1,
        Products = 2,
        Sub = 3
    }
}
