/*
 * Requests one page of results, defaulting to page 1 of 50 items.
 */
namespace PeldaNia.FileStorage.Helpers
{
    public class PagingParameters
    {
        public int PageNumber { get; set; } = 1;

        public int PageSize { get; set; } = 50;
    }
}
