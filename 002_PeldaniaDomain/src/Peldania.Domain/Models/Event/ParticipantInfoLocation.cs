namespace PeldaNia.Domain.Models.Event
{
    /// <summary>
    /// Page on which the participant details / address fields are asked:
    /// Register is step 1 (/register), Slot1 is step 2 (/info)
    /// </summary>
    public enum ParticipantInfoLocation
    {
        Register,
        Slot1
    }
}
