/*
 * Has no members, so it serializes to an empty JSON object.
 */
namespace PeldaNia.Domain.Models.Addons
{
    public class SelectedAddonsModel
    {
    }
}
