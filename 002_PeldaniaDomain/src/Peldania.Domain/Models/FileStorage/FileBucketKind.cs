namespace PeldaNia.Domain.Models.FileStorage
{
    /// <summary>
    /// Owner kind of a file bucket; written into a stored file's reference as Kind[ownerId]
    /// </summary>
    public enum FileBucketKind
    {
        EventConfig,
        Referral,
        Charity,
        StoreProduct
    }
}
