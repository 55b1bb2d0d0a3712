// Stands in for the platform's app store (its billing service): it lists the products of Store with prices,
// and with nobody there to pay, every purchase comes back cancelled and every restore finds nothing.
using System;
using System.Linq;
using System.Text.Json;
using FishOrDie.Rules;

namespace FishOrDie.Platform
{
    public sealed class AppStore
    {
        readonly Action<string, string> _reply;

        /// <param name="reply">Where the store's answers go, as (kind, payload).</param>
        public AppStore(Action<string, string> reply) { _reply = reply; }

        /// <summary>Answers one request: "products", "buy" or "restore".</summary>
        public void Request(string kind, string arg)
        {
            switch (kind)
            {
                case "products": _reply("products", Catalogue()); break;
                case "buy": _reply("cancelled", arg); break;
                case "restore": _reply("restored", ""); break;
            }
        }

        static string Catalogue()
        {
            var rows = new[]
            {
                new { id = Store.ProductBasic, title = "Basic protection", price = "$1.99", period = "month" },
                new { id = Store.ProductPremium, title = "Premium protection", price = "$4.99", period = "month" },
            }.Concat(Store.Packs.Select((id, i) => new
            {
                id, title = Store.DoubloonsIn(id) + " doubloons", price = new[] { "$0.99", "$1.99", "$3.99" }[i], period = "",
            }));
            return JsonSerializer.Serialize(rows);
        }
    }
}
