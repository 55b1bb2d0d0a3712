namespace FishOrDie.Net
{
    /// <summary>
    /// Where one namespace's endpoint lives and which database runs in it.
    /// </summary>
    public sealed class ServerConfig
    {
        /// <summary>
        /// Local is told apart from the others by this label in WorkerDb, so labels must stay
        /// distinct.
        /// </summary>
        public string Label;
        public string Uri;
        public string Database;

        // Local is the development loop; Maincloud and Production share the
        // same host and differ only by database.
        public static readonly ServerConfig Local = new ServerConfig
        {
            Label = "local",
            Uri = "http://127.0.0.1:3400",
            Database = "fishordie-dev",
        };

        /// <summary>
        /// Shares its database with Local, so the two differ only by host.
        /// </summary>
        public static readonly ServerConfig Maincloud = new ServerConfig
        {
            Label = "cloud",
            Uri = "https://maincloud.spacetimedb.com",
            Database = "fishordie-dev",
        };

        /// <summary>
        /// Same host as Maincloud; only the database name separates live data from development
        /// data.
        /// </summary>
        public static readonly ServerConfig Production = new ServerConfig
        {
            Label = "prod",
            Uri = "https://maincloud.spacetimedb.com",
            Database = "fishordie-prod",
        };

        /// <summary>The deployed database: Production.</summary>
        public static ServerConfig Cloud { get { return Production; } }

        /// <summary>
        /// The store Worker's <c>db</c> name for this namespace.
        /// null for local, which has no Worker.
        /// </summary>
        public string WorkerDb
        {
            get
            {
                // Matched by label, not URI, so a local entry pointed elsewhere still gets no
                // Worker.
                if (Label == Local.Label) return null;               // no Worker locally
                // Any config on the production database maps to the prod Worker, whatever its
                // label or host.
                if (Database == Production.Database) return "prod";  // fishordie-prod
                return "dev";                                        // fishordie-dev
            }
        }

        public const string StoreWorker =
            "https://fishordie-store.example";

        public override string ToString()
        {
            return Label + " (" + Uri + "/" + Database + ")";
        }
    }
}
