using Microsoft.JSInterop;
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Event;
using PeldaNia.Domain.Models.Pricing;

namespace PeldaNia.Client.Models.Gtm
{
    // Google Tag Manager through JS interop; the JS pushes to window.dataLayer:
    //   Gtm.loadContainer(containerId)  - an event's container (its config's GtmCode), once per container
    //   Gtm.push(data)                  - one dataLayer entry, e.g. { event: "trh_checkout", value: 12.5 }
    public class GtmContext
    {
        private readonly IJSRuntime _jsRuntime;
        private readonly ApiClient _apiClient;
        private readonly HashSet<string> _loadedContainers = new HashSet<string>();

        public GtmContext(IJSRuntime jsRuntime, ApiClient apiClient)
        {
            _jsRuntime = jsRuntime;
            _apiClient = apiClient;
        }

        public Task LoadEventContainerAsync(EventModel eventModel) => LoadContainerAsync(eventModel?.Config?.GtmCode);

        // The containers of the events in a priced order.
        public async Task LoadEventContainersAsync(PricingOrderModel order)
        {
            if (order == null) return;
            var config = await _apiClient.GetDayConfigAsync(order.EventId, order.EventDayId);
            await LoadContainerAsync(config?.GtmCode);
        }

        public async Task TriggerEventAsync(string eventName)
        {
            await _jsRuntime.InvokeVoidAsync("Gtm.push", new { @event = eventName });
        }

        public async Task TriggerPurchaseValueEventAsync(string eventName, decimal value)
        {
            await _jsRuntime.InvokeVoidAsync("Gtm.push", new { @event = eventName, value });
        }

        private async Task LoadContainerAsync(string containerId)
        {
            if (string.IsNullOrEmpty(containerId) || !_loadedContainers.Add(containerId)) return;
            await _jsRuntime.InvokeVoidAsync("Gtm.loadContainer", containerId);
        }
    }
}
