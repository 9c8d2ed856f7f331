namespace PeldaNia.Domain.Models.Admin
{
    /// <summary>
    /// A named status scoped to the record type given by RecordTypeId.
    /// </summary>
    public class RecordStatusModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int RecordTypeId { get; set; }
    }
}
