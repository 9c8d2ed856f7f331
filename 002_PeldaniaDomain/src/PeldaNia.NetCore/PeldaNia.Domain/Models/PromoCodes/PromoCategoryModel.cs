namespace PeldaNia.Domain.Models.PromoCodes
{
    public class PromoCategoryModel
    {
    }
}
