using Microsoft.AspNetCore.Components;

namespace PeldaNia.Client.Extensions
{
    public static class NavigationExtensions
    {
        // Goes to the uri by loading it afresh, so that a page already showing the same route
        // starts over (reads its participant index and data again) instead of only taking new parameters.
        public static void NavigateByProxyTo(this NavigationManager navigation, string uri) => navigation.NavigateTo(uri, forceLoad: true);
    }
}
