using System;

namespace SpacetimeDB.Types
{
    /// <summary>
    /// Subscribes this connection to SQL queries, to typed queries (AddQuery), or to every table.
    /// </summary>
    public sealed class SubscriptionBuilder
    {
        private readonly IDbConnection conn;
        private Action<SubscriptionEventContext> Applied;
        private Action<ErrorContext, Exception> Error;

        public SubscriptionBuilder(IDbConnection conn)
        {
            this.conn = conn;
        }

        /// <summary>Adds a callback to be invoked when the subscription is successfully applied.</summary>
        public SubscriptionBuilder OnApplied(Action<SubscriptionEventContext> callback)
        {
            Applied += callback;
            return this;
        }

        /// <summary>Adds a callback to be invoked if an error occurs while applying the subscription.</summary>
        public SubscriptionBuilder OnError(Action<ErrorContext, Exception> callback)
        {
            Error += callback;
            return this;
        }

        public SubscriptionHandle Subscribe(string[] querySqls) => new(conn, Applied, Error, querySqls);

        public TypedSubscriptionBuilder AddQuery<TRow>(Func<QueryBuilder, IQuery<TRow>> build) =>
            new TypedSubscriptionBuilder(conn, Applied, Error).AddQuery(build);

        public SubscriptionHandle SubscribeToAllTables() => Subscribe(QueryBuilder.AllTablesSqlQueries());
    }
}
