using UnityEngine;

namespace FishOrDie.Gameplay
{
    // Anything the player can press E on.
    public abstract class Interactable : MonoBehaviour
    {
        public abstract string Prompt { get; }
        public abstract void Interact(PlayerAvatar player);

        // How close the player has to be, in metres.
        public virtual float Range => 3.5f;
    }
}
