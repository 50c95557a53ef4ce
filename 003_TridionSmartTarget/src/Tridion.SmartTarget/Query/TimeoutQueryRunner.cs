/*
 * Runs the query on a pool thread and waits for it for at most the configured number of
 * milliseconds. A timeout or a failure gives an empty ResultSet plus a log entry. The same value
 * also bounds the client's own request time. A task that times out is not cancelled: it keeps
 * running, and its result is dropped.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using Garletor.Web.Experience.Client;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Query.Builder;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     Runs a query against the Experience Optimization query service, waiting no longer than the timeout (in milliseconds).
    ///     A query that times out or fails gives an empty <see cref="ResultSet" />.
    /// </summary>
    public class TimeoutQueryRunner
    {
        private readonly int _timeout;

        public TimeoutQueryRunner(int timeout)
        {
            _timeout = timeout;
        }

        /// <summary>
        /// Parses the text as an invariant-culture integer, so text that is not a number throws
        /// FormatException before any query runs.
        /// </summary>
        public TimeoutQueryRunner(string timeout)
            : this(int.Parse(timeout, NumberStyles.Integer, CultureInfo.InvariantCulture))
        {
        }

        public ResultSet ExecuteQuery(QueryBuilder builder)
        {
            var query = Task.Run(() =>
            {
                var client = new ExperienceOptimizationClient { Timeout = TimeSpan.FromMilliseconds(_timeout) };
                return client.ExecuteQuery(builder.ToQueryBody());
            });
            try
            {
                // With 500, a query taking 700 ms returns empty after 500 ms. If the task faults,
                // Wait throws the AggregateException handled below.
                if (!query.Wait(_timeout))
                {
                    Logger.Write(TraceEventType.Warning, "The query did not return within {0} ms.", _timeout);
                    return ResultSet.Empty;
                }
            }
            catch (AggregateException e)
            {
                Logger.Write(TraceEventType.Error, "The query failed: {0}", e.InnerException ?? e);
                return ResultSet.Empty;
            }
            // The task has completed successfully by this point, so Result does not block.
            return ResultSet.FromProxy(query.Result);
        }
    }
}
