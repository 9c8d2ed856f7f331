/*
 * Has no members, so it serializes to an empty JSON object.
 */
namespace PeldaNia.Domain.Models.Base
{
    public class BaseUserAddressModel
    {
    }
}
