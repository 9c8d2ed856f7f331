/*
 * Extends the editable user, id included, with a disabled flag.
 */
namespace PeldaNia.Domain.Models.User;

public class UserModel : UserEditModel {
  public bool IsDisabled { get; set; }
}
