using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>Nomes das layers do projeto.</summary>
    public static class Layers
    {
        public const string Player = "Player", Lure = "Lure", Remote = "Remote", Water = "Water",
            Fish = "Fish", Interactable = "Interactable";
    }

    /// <summary>Desliga colisões entre layers do projeto (jogador, peixe, isca, remoto e interagíveis).</summary>
    public static class PhysicsSetup
    {
        static bool _done;

        /// <summary>
        /// Idempotent: the first call sets the layer matrix and later calls return at once, so a
        /// layer created after that first call is never wired here.
        /// </summary>
        public static void Apply()
        {
            if (_done) return;
            _done = true;

            // NameToLayer returns -1 for a layer missing from the project, so every pair below is
            // skipped rather than passing an invalid index to IgnoreLayerCollision.
            int player = LayerMask.NameToLayer("Player");
            int fish = LayerMask.NameToLayer("Fish");
            int lure = LayerMask.NameToLayer("Lure");
            int remote = LayerMask.NameToLayer("Remote");

            if (player >= 0 && lure >= 0) Physics.IgnoreLayerCollision(player, lure, true); // não engancha na própria mão
            if (player >= 0 && fish >= 0) Physics.IgnoreLayerCollision(player, fish, true); // esbarrão não pesca sozinho
            int inter = LayerMask.NameToLayer("Interactable");
            if (inter >= 0 && lure >= 0) Physics.IgnoreLayerCollision(inter, lure, true); // objetos interagíveis não pegam a isca
            if (fish >= 0 && lure >= 0) Physics.IgnoreLayerCollision(fish, lure, true);   // peixe só por overlap
            if (inter >= 0 && fish >= 0) Physics.IgnoreLayerCollision(inter, fish, true);
            if (inter >= 0 && remote >= 0) Physics.IgnoreLayerCollision(inter, remote, true);

            // Remoto: não colide com jogador, peixe, isca nem consigo mesmo
            if (remote >= 0)
            {
                if (player >= 0) Physics.IgnoreLayerCollision(remote, player, true);
                if (fish >= 0) Physics.IgnoreLayerCollision(remote, fish, true);
                if (lure >= 0) Physics.IgnoreLayerCollision(remote, lure, true);
                Physics.IgnoreLayerCollision(remote, remote, true);
            }
        }
    }
}
