/*
 * Stores models as JSON in browser localStorage through JS interop, keyed by the model type's
 * short Name. Each type therefore has one slot, and saving overwrites it. Read returns default
 * when the key is absent, and Delete removes the slot.
 */
using Microsoft.JSInterop;
using System.Text.Json;

namespace PeldaNia.Client.Services
{
    public class PersistService
    {
        private readonly IJSRuntime _jsRuntime;

        public PersistService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task Save<TModel>(TModel model)
        {
            var modelJson = JsonSerializer.Serialize(model);
            await _jsRuntime.InvokeVoidAsync("localStorage.setItem", typeof(TModel).Name, modelJson);
        }

        public async Task<TModel> Read<TModel>()
        {
            // Types with the same Name in different namespaces share one key.
            var modelJson = await _jsRuntime.InvokeAsync<string>("localStorage.getItem", typeof(TModel).Name);
            if (modelJson != null)
            {
                return JsonSerializer.Deserialize<TModel>(modelJson);
            }

            return default;
        }

        public async Task Delete<TModel>()
        {
            await _jsRuntime.InvokeAsync<TModel>("localStorage.removeItem", typeof(TModel).Name);
        }
    }
}
