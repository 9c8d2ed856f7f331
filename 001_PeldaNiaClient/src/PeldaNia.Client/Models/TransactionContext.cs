/*
 * Holds one transaction order and the server's answers to it. LoadTransactionAsync stores the
 * order, PriceAsync sends it to be priced and ProcessAsync sends it to be processed, each keeping
 * its latest result. Load must come first, or the API receives a null transaction.
 */
using PeldaNia.Client.Services;
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Pricing;
using PeldaNia.Domain.Models.Transaction;

namespace PeldaNia.Client.Models;

public class TransactionContext
{
    private readonly ApiClient _apiClient;

    public TransactionOrderModel? Transaction { get; private set; }
    public PricingModel? Pricing { get; private set; }
    public OrderSummaryModel? Summary { get; private set; }

    public TransactionContext(ApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public Task LoadTransactionAsync(TransactionOrderModel transaction)
    {
        Transaction = transaction;
        return Task.CompletedTask;
    }

    public async Task<PricingModel> PriceAsync()
    {
        // Each call posts again and overwrites Pricing. A failure status throws inside ApiClient
        // before the assignment, which leaves the previous Pricing in place.
        Pricing = await _apiClient.PriceTransactionAsync(Transaction);
        return Pricing;
    }

    public async Task<OrderSummaryModel> ProcessAsync()
    {
        Summary = await _apiClient.ProcessTransactionAsync(Transaction);
        return Summary;
    }
}
