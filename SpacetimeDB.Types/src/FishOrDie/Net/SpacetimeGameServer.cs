namespace FishOrDie.Net
{
    /// <summary>
    /// The player's connection to the shared server. It comes back as the same player with the
    /// token its TokenStore kept, and registers the display name before anything else it sends.
    /// </summary>
    public sealed class SpacetimeGameServer : RemoteGameServer
    {
        readonly TokenStore _tokens;

        public SpacetimeGameServer(ServerConfig config, TokenStore tokens) : base(config)
        {
            _tokens = tokens;
        }

        public override void Connect(string displayName)
        {
            DisplayName = displayName ?? "";
            Open(_tokens.Token);
            Conn.Reducers.RegisterPlayer(DisplayName);
        }

        protected override void Keep(string token) => _tokens.Token = token;
    }
}
