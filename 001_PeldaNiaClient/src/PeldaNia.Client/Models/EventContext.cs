/*
 * Keeps the event and day now in use and loads it at most once per event and day pair. It tries
 * the in-memory copy first, then the PersistService cache, then the API, and saves an API answer
 * back to the cache. ClearCacheAsync drops both the in-memory and the stored copy, so the next
 * load goes to the network.
 */
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Event;

namespace PeldaNia.Client.Models;

public class EventContext
{
    private readonly ApiClient _apiClient;
    private readonly PersistService _persistService;

    public EventModel? Current { get; private set; }

    public EventContext(ApiClient apiClient, PersistService persistService)
    {
        _apiClient = apiClient;
        _persistService = persistService;
    }

    public async Task<bool> LoadEventAsync(int eventId, int dayId)
    {
        // A false here means Current already holds this event and day, so nothing is read.
        if (IsFor(Current, eventId, dayId)) return false;

        // 1) Try cache-first
        var cached = await _persistService.Read<EventModel>();
        if (IsFor(cached, eventId, dayId))
        {
            Current = cached;
            return true;
        }

        // 2) Fallback to network
        var eventModel = await _apiClient.GetEventAsync(eventId, dayId);
        // ApiClient gives null on a 404, and then Current keeps whatever it held before.
        if (eventModel != null)
        {
            Current = eventModel;
            await _persistService.Save(eventModel);
            return true;
        }

        return false;
    }

    public async Task ClearCacheAsync()
    {
        Current = null;
        await _persistService.Delete<EventModel>();
    }

    /// <summary>
    /// Both ids must match, so a model with no EventDate never matches and is loaded again.
    /// </summary>
    private static bool IsFor(EventModel? model, int eventId, int dayId) =>
        model is not null && model.Id == eventId && model.EventDate?.Id == dayId;
}
