namespace PeldaNia.Domain.Models.Race
{
    /// <summary>
    /// How a race's RaceInfo is shown on the registration page
    /// </summary>
    public enum RaceCategoryInfoType
    {
        ShowOnSelect,
        ViewInModal
    }
}
