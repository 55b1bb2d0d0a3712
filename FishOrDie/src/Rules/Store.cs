namespace FishOrDie.Rules
{
    /// <summary>Protection tiers as the server reports them (IGameServer.Protection).</summary>
    public static class ServerPerks
    {
        public const byte None = 0;
        public const byte BasicProtection = 1;
        public const byte PremiumProtection = 2;
    }

    /// <summary>
    /// The store's products and what they give: protection tiers that cut the coins lost at
    /// death, doubloon packs, and the outfits doubloons buy.
    /// </summary>
    public static class Store
    {
        public const string ProductBasic = "protection_basic";
        public const string ProductPremium = "protection_premium";
        /// <summary>Doubloon packs, smallest first.</summary>
        public static readonly string[] Packs = { "doubloons_500", "doubloons_1200", "doubloons_2800" };
        private static readonly long[] PackDoubloons = { 500, 1200, 2800 };
        /// <summary>Paid once, on the first Premium signup.</summary>
        public const long PremiumSignupDoubloons = 500;

        /// <summary>Doubloons a pack gives; 0 for any other product.</summary>
        public static long DoubloonsIn(string productId)
        {
            int i = System.Array.IndexOf(Packs, productId);
            return i >= 0 ? PackDoubloons[i] : 0;
        }

        /// <summary>The tier a product grants; None for anything else.</summary>
        public static byte TierOf(string productId) =>
            productId == ProductBasic ? ServerPerks.BasicProtection
            : productId == ProductPremium ? ServerPerks.PremiumProtection
            : ServerPerks.None;

        /// <summary>Share of the pocket lost at death, in percent; never 0.</summary>
        public static int DeathLossPercent(byte level) => level switch
        {
            ServerPerks.BasicProtection => 50,
            ServerPerks.PremiumProtection => 25,
            _ => 100,
        };

        /// <summary>Coins lost from a pocket at death, rounded down.</summary>
        public static long DeathLoss(long pocket, byte level) => pocket * DeathLossPercent(level) / 100;

        /// <summary>Doubloon price of an outfit; 0 means it is not sold for doubloons.</summary>
        public static long DoubloonPrice(ushort itemId) => itemId switch
        {
            706 => 300,     // Buccaneer
            707 => 600,     // Kraken
            708 => 1000,    // Ghost Ship
            _ => 0,
        };
    }
}
