/*
 * Locks or unlocks the page by calling the JavaScript PageLocker.lock or PageLocker.unlock
 * functions, and records the last requested state.
 */
using Microsoft.JSInterop;

namespace PeldaNia.Client.Services
{
    public class PageLockerService
    {
        private readonly IJSRuntime _jsRuntime;

        public PageLockerService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public bool IsLocked { get; private set; }

        public async Task SetPageLockedStateAsync(bool isLocked)
        {
            string jsFunctionName = isLocked ? "PageLocker.lock" : "PageLocker.unlock";

            await _jsRuntime.InvokeVoidAsync(jsFunctionName);

            // Set only after the JS call completes, so a call that throws leaves IsLocked
            // unchanged.
            IsLocked = isLocked;
        }
    }
}
