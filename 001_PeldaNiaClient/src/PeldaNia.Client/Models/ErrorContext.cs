/*
 * Captures an exception as a persisted LastError and later exports it to the server along with all
 * participant registrations. SetLastErrorAync stores the record, ExportLastErrorAsync reads it
 * back and sends it, and ClearAsync deletes it.
 */
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Registration;

namespace PeldaNia.Client.Models
{
    public class ErrorContext
    {
        readonly ApiClient _apiClient;
        readonly ParticipantRegistrationService _regService;
        readonly PersistService _persistService;

        public ErrorContext(ApiClient apiClient, ParticipantRegistrationService regService, PersistService persistService)
        {
            _apiClient = apiClient;
            _regService = regService;
            _persistService = persistService;
        }

        /// <summary>
        /// Only the top-level exception's message, source and stack trace are kept, so inner
        /// exception details are not stored.
        /// </summary>
        public async Task SetLastErrorAync(Exception error, string path, string? extra = null) {
            LastError lastError = new() {
                ErrorMessage = error.Message,
                ErrorSource = error.Source,
                ErrorStackTrace = error.StackTrace,
                Path = path,
                Extra = extra
            };
            await _persistService.Save(lastError);
        }

        public Task ClearAsync()
        {
            return _persistService.Delete<LastError>();
        }

        public async Task ExportLastErrorAsync()
        {
            // Registrations are read and exported even when no error record exists.
            var reg = await _regService.ReadAll();
            var lastError = await _persistService.Read<LastError>();
            // If nothing was saved or ClearAsync ran first, lastError is null, so null is passed
            // for the record, path and extra.
            await _apiClient.ExportErrorAsync(lastError, reg, lastError?.Path, lastError?.Extra);
        }
    }

    public class LastError
    {
        public string ErrorMessage { get; set; }
        public string? ErrorSource { get; set; }
        public string? ErrorStackTrace { get; set; }
        public string Path { get; set; }
        public string? Extra {get; set;}
    }
}
