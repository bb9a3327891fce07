using KSeF.Client.Core.Exceptions;
using KSeF.Client.Core.Interfaces.Clients;

namespace ExternalAccountancy.KSeF_
{
    /// <summary>
    /// Runs a KSeF call and repeats it while the service answers 429 (rate limit), waiting longer after each refusal.
    /// </summary>
    public static class KsefRateLimitWrapper
    {
        public static Task<T> ExecuteWithRetryAsync<T>(
            Func<CancellationToken, Task<T>> action,
            KsefApiEndpoint endpoint,
            ILimitsClient limitsClient,
            int maxAttempts,
            string accessToken,
            CancellationToken cancellationToken)
        {
            int attempt = 0;
            // Every answer is accepted; only a rate-limit refusal is repeated, after a pause of 2, 4, 8... seconds.
            return AsyncPollingUtils.PollAsync(
                () => action(cancellationToken),
                _ => true,
                description: endpoint.ToString(),
                delay: TimeSpan.FromSeconds(2),
                maxAttempts: maxAttempts,
                shouldRetryOnException: ex => ex is KsefApiException { StatusCode: (System.Net.HttpStatusCode)429 },
                rateLimitOnException: _ => new AsyncPollingUtils.RateLimitDecision(true, TimeSpan.FromSeconds(Math.Pow(2, ++attempt))),
                cancellationToken: cancellationToken);
        }
    }
}
