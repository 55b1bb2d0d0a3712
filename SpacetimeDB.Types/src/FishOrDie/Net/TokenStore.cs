using UnityEngine;

namespace FishOrDie.Net
{
    /// <summary>
    /// Keeps the server's token for one profile on one server (its label) in PlayerPrefs, so a
    /// restart reconnects as the same player and no profile reuses another's token.
    /// </summary>
    public sealed class TokenStore
    {
        readonly string _key;

        public TokenStore(string profile, string label)
        {
            _key = "fod.token." + label + "." + profile;
        }

        /// <summary>"" until the server has issued one.</summary>
        public string Token
        {
            get { return PlayerPrefs.GetString(_key, ""); }
            set { PlayerPrefs.SetString(_key, value ?? ""); PlayerPrefs.Save(); }
        }
    }
}
