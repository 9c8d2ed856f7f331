/*
 * Uses the base user fields alone, without the id that UserEditModel adds.
 */
using PeldaNia.Domain.Models.Base;

namespace PeldaNia.Domain.Models.User;

public class UserCreateModel : BaseUserModel {

}
