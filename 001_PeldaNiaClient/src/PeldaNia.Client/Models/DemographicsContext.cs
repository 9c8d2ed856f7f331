/*
 * Holds the question set for one race in memory. It fills that set from the copy in local storage
 * when that copy is for the same race, and otherwise from the API, saving the API result back to
 * local storage. Call LoadQuestionsAsync before reading Current. ClearCacheAsync removes only the
 * stored copy and leaves Current as it is.
 */
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Questions;

namespace PeldaNia.Client.Models;

public class DemographicsContext
{
    private readonly ApiClient _apiClient;
    private readonly PersistService _persistService;

    public QuestionsEnvelopeModel? Current { get; private set; }

    public DemographicsContext(ApiClient apiClient, PersistService persistService)
    {
        _apiClient = apiClient;
        _persistService = persistService;
    }

    public async Task<bool> LoadQuestionsAsync(int raceId, int dayId, bool force = false)
    {
        // Returns true only when Current is replaced from the cache or the network. Only RaceId
        // decides whether an envelope matches; dayId is checked for being positive and is passed
        // to the API.
        if (raceId <= 0 || dayId <= 0) return false;

        // Avoid reloading the same race repeatedly per render
        if (!force && Current is not null && Current.RaceId == raceId) return false;

        // 1) Try cache-first
        var cached = await _persistService.Read<QuestionsEnvelopeModel>();
        if (!force && cached is not null && cached.RaceId == raceId)
        {
            Current = cached;
            return true;
        }
        
        // 2) Fallback to network
        
        var envelope = await _apiClient.GetQuestionsForRaceAsync(raceId, dayId);
        if (envelope != null)
        {
            Current = envelope;
            await _persistService.Save(envelope);
            return true;
        }

        return false;
    }

    public async Task ClearCacheAsync()
    {
        await _persistService.Delete<QuestionsEnvelopeModel>();
    }
}
