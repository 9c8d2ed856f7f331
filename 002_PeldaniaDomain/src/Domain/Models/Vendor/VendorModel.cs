/*
 * Reuses the editable vendor shape, id included, and adds nothing.
 */
namespace PeldaNia.Domain.Models.Vendor;

public class VendorModel : VendorEditModel {

}
