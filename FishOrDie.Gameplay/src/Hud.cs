using Object = UnityEngine.Object;

namespace FishOrDie.Gameplay
{
    /// <summary>What a HUD shows; the UI's HudView implements it.</summary>
    public interface IHud
    {
        void SetPrompt(string text);
        void SetWeapon(string text);
        void SetTension(bool visible, float tension01, float stamina01);
        void SetCastPower(bool visible, float power01);
        void SetAmmo(string text);
        void SetInteract(string text);
        void Damage(float strength01);
        void CoinBurst(long amount);
        void ShowDeath(long coinsLost, float respawnSeconds);
        void HideDeath();
        void OpenRoulette();
        void OpenShop(byte vendor);
    }

    /// <summary>HUD readout state. Gameplay code calls <see cref="Prompt"/> and
    /// friends; each call goes to the current <see cref="IHud"/>, if there is one.</summary>
    public static class Hud
    {
        /// <summary>
        /// Null means no HUD; every call below then does nothing.
        /// </summary>
        public static IHud Current;

        /// <summary>True while any Hud UI panel is visible. Gameplay input (fishing,
        /// throwing, harpooning) is hard-blocked while this returns true, so a click
        /// or finger drag on a UI button never reaches game mechanics.</summary>
        public static bool IsUiOpen => UiOpen != null && UiOpen();

        /// <summary>True on the exact frame a UI button consumed this frame's tap.
        /// Gameplay calls this to find out, and backs off. See <see cref="SuppressInputFrame"/>.</summary>
        public static bool InputSuppressedThisFrame =>
            SuppressInputFrame == UnityEngine.Time.frameCount;

        /// <summary>Assigned by the HUD so its panels can drive the bit.</summary>
        public static System.Func<bool> UiOpen = () => false;

        /// <summary>The frame the HUD last consumed input on.</summary>
        public static int SuppressInputFrame = -1;

        public static void Prompt(string text)                         => Current?.SetPrompt(text);
        public static void Weapon(string text)                         => Current?.SetWeapon(text);
        public static void Tension(bool visible, float t, float stamina) => Current?.SetTension(visible, t, stamina);
        public static void CastPower(bool visible, float p)            => Current?.SetCastPower(visible, p);
        public static void Ammo(string text)                           => Current?.SetAmmo(text);
        public static void Interact(string text)                       => Current?.SetInteract(text);
        public static void Damage(float strength01)                    => Current?.Damage(strength01);
        public static void Coins(long amount)                          => Current?.CoinBurst(amount);
        public static void Death(long coinsLost, float respawnSeconds) => Current?.ShowDeath(coinsLost, respawnSeconds);
        public static void DeathHide()                                 => Current?.HideDeath();
        public static void OpenRoulette()                              => Current?.OpenRoulette();
        /// <summary>
        /// The vendor is passed as a byte, so Rules.Vendor values must fit in 0..255.
        /// </summary>
        public static void OpenShop(Rules.Vendor vendor)               => Current?.OpenShop((byte)vendor);
    }
}
