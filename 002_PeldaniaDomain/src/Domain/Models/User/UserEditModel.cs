/*
 * Adds an integer id, with no JSON name attribute, to the base user fields.
 */
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.User;

public class UserEditModel : BaseUserModel {
  public int Id { get; set; }
}
