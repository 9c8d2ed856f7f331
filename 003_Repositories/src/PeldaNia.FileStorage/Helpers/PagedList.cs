namespace PeldaNia.FileStorage.Helpers
{
    /// <summary>
    /// One page of items, with the count of all items.
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(List<T> items, int count, int pageNumber, int pageSize)
        {
            TotalCount = count;
            CurrentPage = pageNumber;
            PageSize = pageSize;
            AddRange(items);
        }

        public int TotalCount { get; }

        public int CurrentPage { get; }

        public int PageSize { get; }
    }
}
