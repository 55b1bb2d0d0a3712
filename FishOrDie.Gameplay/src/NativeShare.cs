using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Shares text by putting it on the clipboard and telling the
    /// player so.</summary>
    public static class NativeShare
    {
        /// <summary>Copies <paramref name="text"/> to the clipboard, shows a
        /// prompt and logs it. Empty text is ignored.</summary>
        public static void Share(string text)
        {
            // Empty or null text leaves the clipboard unchanged and shows no prompt.
            if (string.IsNullOrEmpty(text)) return;
            GUIUtility.systemCopyBuffer = text;
            // Every build tells the player where the text went.
            Hud.Prompt("link copied");
            Debug.Log("[FOD] share link: " + text);
        }
    }
}
