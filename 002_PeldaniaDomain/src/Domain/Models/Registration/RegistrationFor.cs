namespace PeldaNia.Domain.Models.Registration
{
    /// <summary>
    /// Who a registration is for: "Me", "A minor" or "Another adult"
    /// </summary>
    public enum RegistrationFor
    {
        Self,
        Minor,
        OtherAdult
    }
}
