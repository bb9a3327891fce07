using System;
using System.Threading;
using System.Threading.Tasks;

namespace ExternalAccountancy.KSeF_
{
    /// <summary>
    /// Provides utilities for asynchronously polling a condition with optional exception retry,
    /// 429 (rate limit) detection and a re-check after detecting a limit.
    /// </summary>
    public static class AsyncPollingUtils
    {
        /// <summary>
        /// Repeatedly executes an asynchronous action until a condition is met or the maximum number of attempts is reached.
        /// If {rateLimitOnResult} detects a 429, after the delay the action is re-checked for the current period.
        /// If {rateLimitOnException} detects a 429, its delay override is used for the next pause.
        /// </summary>
        /// <typeparam name="TResult">Type of the result returned by the action.</typeparam>
        /// <param name="action">Asynchronous function to be executed repeatedly.</param>
        /// <param name="condition">Function that determines whether polling should stop based on the result.</param>
        /// <param name="description">Optional description of the polling operation for the timeout message.</param>
        /// <param name="delay">Fixed time interval between attempts; if <c>null</c>, a random interval of 1000–2000 ms is used.</param>
        /// <param name="maxAttempts">Maximum number of attempts before timing out.</param>
        /// <param name="shouldRetryOnException">Optional predicate to control retrying after an exception; if <c>null</c>, every exception except cancellation is retried.</param>
        /// <param name="rateLimitOnException">Optional detector for rate limiting based on the thrown exception.</param>
        /// <param name="rateLimitOnResult">Optional detector for rate limiting based on the action result.</param>
        /// <param name="cancellationToken">Optional token to cancel the polling operation.</param>
        /// <returns>The first result that satisfies the condition.</returns>
        /// <exception cref="TimeoutException">The condition was not met after <paramref name="maxAttempts"/> attempts.</exception>
        public static async Task<TResult> PollAsync<TResult>(
            Func<Task<TResult>> action,
            Func<TResult, bool> condition,
            string description = "",
            TimeSpan? delay = null,
            int maxAttempts = 60,
            Func<Exception, bool> shouldRetryOnException = null,
            Func<Exception, RateLimitDecision> rateLimitOnException = null,
            Func<TResult, RateLimitDecision> rateLimitOnResult = null,
            CancellationToken cancellationToken = default)
        {
            // The default lets OperationCanceledException, including TaskCanceledException,
            // escape; a caller-supplied predicate must exclude it itself or cancellation is
            // retried.
            shouldRetryOnException ??= ex => !(ex is OperationCanceledException);

            // With maxAttempts zero or less the loop never runs and the method throws
            // InvalidOperationException instead of TimeoutException.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                // Fixed pace, or a random interval of 1000–2000 ms
                TimeSpan appliedDelay = delay ?? TimeSpan.FromMilliseconds(Random.Shared.Next(1000, 2000));

                #region Action execution (with result 429 detection)

                // The jittered delay is drawn anew for every attempt; Next excludes its upper
                // bound, so it lies in 1000–1999 ms.
                try
                {
                    // The token is never passed to the action, so only the pauses observe
                    // cancellation.
                    var result = await action().ConfigureAwait(false);

                    // 429 detection on result (if provided)
                    var rlRes = rateLimitOnResult?.Invoke(result) ?? default;
                    // Without a detector this is default(RateLimitDecision), which is not rate
                    // limited, so no re-check happens.
                    if (rlRes.IsRateLimited)
                    {
                        // Re-check after the limit delay
                        await Task.Delay(rlRes.DelayOverride ?? appliedDelay, cancellationToken).ConfigureAwait(false);
                        // The re-check belongs to the same attempt and is not tested for a rate
                        // limit again; if it throws, the catch below handles it.
                        result = await action().ConfigureAwait(false);
                    }

                    // The condition runs inside the try, so an exception it throws is treated like
                    // a failed action.
                    if (condition(result))
                        return result;
                }
                catch (Exception ex)
                {
                    // Exception: retry or fail fast
                    if (!shouldRetryOnException(ex))
                        throw;

                    // 429 detection on exception (if provided)
                    var rlEx = rateLimitOnException?.Invoke(ex) ?? default;
                    // The override lasts only for this pause, because the delay is recomputed at
                    // the start of each attempt.
                    if (rlEx.IsRateLimited && rlEx.DelayOverride.HasValue)
                        appliedDelay = rlEx.DelayOverride.Value;
                }

                #endregion

                #region Timeout check

                // No pause follows the last attempt; if it threw a retryable exception, that
                // exception is replaced by the TimeoutException.
                if (attempt == maxAttempts)
                    throw new TimeoutException($"The condition was not met after {maxAttempts} attempts. {description}");

                #endregion

                // Standard pause
                await Task.Delay(appliedDelay, cancellationToken).ConfigureAwait(false);
            }

            #region This line should never be reached due to the timeout check, but is required for compilation

            throw new InvalidOperationException("Unreachable code in PollAsync");

            #endregion
        }

        /// <summary>
        /// Repeatedly executes an asynchronous action with gradually increasing delays (backoff) and optional jitter,
        /// until a condition is met or the maximum number of attempts is reached.
        /// If {rateLimitOnResult} detects a 429, after the delay the action is re-checked for the current period.
        /// If {rateLimitOnException} detects a 429, its delay override is used for the next pause.
        /// </summary>
        /// <typeparam name="TResult">Type of the result returned by the action.</typeparam>
        /// <param name="action">Asynchronous function to be executed repeatedly.</param>
        /// <param name="condition">Function that determines whether polling should stop based on the result.</param>
        /// <param name="initialDelay">Initial delay value used for the first polling interval.</param>
        /// <param name="maxDelay">Maximum possible delay between attempts.</param>
        /// <param name="maxAttempts">Maximum number of polling attempts.</param>
        /// <param name="backoffFactor">Multiplier used to increase delay after each failed attempt.</param>
        /// <param name="jitter">If <c>true</c>, random jitter is applied to each delay to reduce synchronized polling.</param>
        /// <param name="shouldRetryOnException">Optional predicate to control retrying after an exception; if <c>null</c>, every exception except cancellation is retried.</param>
        /// <param name="rateLimitOnException">Optional detector for rate limiting based on the thrown exception.</param>
        /// <param name="rateLimitOnResult">Optional detector for rate limiting based on the action result.</param>
        /// <param name="description">Human-readable description of the polling operation for the timeout message.</param>
        /// <param name="cancellationToken">Token used to cancel the asynchronous polling process.</param>
        /// <returns>The first result that satisfies the condition.</returns>
        /// <exception cref="TimeoutException">The condition was not met after the maximum number of attempts.</exception>
        public static async Task<TResult> PollWithBackoffAsync<TResult>(
            Func<Task<TResult>> action,
            Func<TResult, bool> condition,
            TimeSpan initialDelay,
            TimeSpan maxDelay,
            int maxAttempts = 60,
            double backoffFactor = 2.0,
            bool jitter = true,
            Func<Exception, bool> shouldRetryOnException = null,
            Func<Exception, RateLimitDecision> rateLimitOnException = null,
            Func<TResult, RateLimitDecision> rateLimitOnResult = null,
            string description = "",
            CancellationToken cancellationToken = default)
        {
            shouldRetryOnException ??= ex => !(ex is OperationCanceledException);

            // A dedicated instance per call; it is used only by this loop.
            var random = new Random();

            // With initialDelay 1 s and factor 2, attempt 4 gives 1000 × 2³ = 8000 ms, times
            // 0.5–1.5 with jitter, so 4000–12000 ms; the cap is applied after jitter, so a 5 s
            // maxDelay yields at most 5000 ms, and an infinite Math.Pow also falls back to the
            // cap.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                // Normal polling pace (consistent with backoff)
                TimeSpan appliedDelay = TimeSpan.FromMilliseconds(
                    Math.Min(
                        initialDelay.TotalMilliseconds *
                        Math.Pow(backoffFactor, attempt - 1) *
                        (jitter ? (0.5 + random.NextDouble()) : 1.0),
                        maxDelay.TotalMilliseconds
                    )
                );

                try
                {
                    var result = await action().ConfigureAwait(false);

                    // 429 detection on result (if provided)
                    var rlRes = rateLimitOnResult?.Invoke(result) ?? default;
                    if (rlRes.IsRateLimited)
                    {
                        // Re-check after the limit delay
                        await Task.Delay(rlRes.DelayOverride ?? appliedDelay, cancellationToken).ConfigureAwait(false);
                        result = await action().ConfigureAwait(false);
                    }

                    if (condition(result))
                        return result;
                }
                catch (Exception ex)
                {
                    // Exception: retry or fail fast
                    if (!shouldRetryOnException(ex))
                        throw;

                    // 429 detection on exception (if provided)
                    var rlEx = rateLimitOnException?.Invoke(ex) ?? default;
                    // As in PollAsync, an override replaces only the pause after this attempt.
                    if (rlEx.IsRateLimited && rlEx.DelayOverride.HasValue)
                        appliedDelay = rlEx.DelayOverride.Value;
                }

                if (attempt == maxAttempts)
                    throw new TimeoutException($"The condition was not met after {maxAttempts} attempts. {description}");

                await Task.Delay(appliedDelay, cancellationToken).ConfigureAwait(false);
            }

            #region This line should never be reached due to the timeout check, but is required for compilation

            throw new InvalidOperationException("Unreachable code in PollWithBackoffAsync");

            #endregion
        }

        /// <summary>
        /// Non-generic overload: polls a <see cref="Task{Boolean}"/> check until it returns <c>true</c> or the maximum attempts are reached.
        /// Simply wraps the generic overload for convenience.
        /// </summary>
        public static Task PollAsync(
            Func<Task<bool>> check,
            string description = "",
            TimeSpan? delay = null,
            int maxAttempts = 60,
            Func<Exception, bool> shouldRetryOnException = null,
            Func<Exception, RateLimitDecision> rateLimitOnException = null,
            Func<bool, RateLimitDecision> rateLimitOnResult = null,
            CancellationToken cancellationToken = default)
        {
            // The condition is the identity, so polling stops on the first true; the rate-limit
            // detector receives that bool.
            return PollAsync(
                async () => await check().ConfigureAwait(false),
                result => result,
                description,
                delay,
                maxAttempts,
                shouldRetryOnException,
                rateLimitOnException,
                rateLimitOnResult,
                cancellationToken
            );
        }

        /// <summary>
        /// default(RateLimitDecision) is (false, null), which is what a missing detector produces.
        /// </summary>
        public readonly record struct RateLimitDecision(bool IsRateLimited, TimeSpan? DelayOverride = null);
    }
}
