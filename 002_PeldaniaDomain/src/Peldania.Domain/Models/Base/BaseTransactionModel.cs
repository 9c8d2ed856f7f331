/*
 * Shared base holding one decimal total amount.
 */
namespace PeldaNia.Domain.Models.Base
{
    public class BaseTransactionModel
    {
        public decimal TotalAmount { get; set; }
    }
}
