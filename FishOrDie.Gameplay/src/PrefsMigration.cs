using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>One-time copy from the old `ltf.` keys so a rename doesn't hand
    /// every existing install a fresh "Angler" and reset of its mix. A key that
    /// already exists under the new prefix is left alone. A flag marks the work
    /// as done, so later launches skip it.</summary>
    public static class PrefsMigration
    {
        const string Done = "fod.migrated_ltf";   // once it has run it never runs again
        static readonly string[] Floats  = { "sensitivity", "vol.master", "vol.sfx", "vol.ambient" };
        static readonly string[] Strings = { "name", "servermode" };

        public static void Run()
        {
            if (PlayerPrefs.GetInt(Done, 0) == 1) return;
            foreach (var k in Floats)
            {
                // Copies only when the new key is absent, so a value already saved under "fod." is
                // never overwritten.
                if (PlayerPrefs.HasKey("ltf." + k) && !PlayerPrefs.HasKey("fod." + k))
                    PlayerPrefs.SetFloat("fod." + k, PlayerPrefs.GetFloat("ltf." + k));
            }
            foreach (var k in Strings)
            {
                if (PlayerPrefs.HasKey("ltf." + k) && !PlayerPrefs.HasKey("fod." + k))
                    PlayerPrefs.SetString("fod." + k, PlayerPrefs.GetString("ltf." + k));
            }
            // The flag is set even when nothing was copied, so a fresh install also skips this
            // step on later launches.
            PlayerPrefs.SetInt(Done, 1);
            // Write the copied keys and the flag out now.
            PlayerPrefs.Save();
        }
    }
}
