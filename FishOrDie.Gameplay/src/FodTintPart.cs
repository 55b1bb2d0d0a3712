using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// Tag, on a renderer, for a tinted body part. The color goes through a
    /// MaterialPropertyBlock instead of a material instance each.
    /// </summary>
    public class FodTintPart : MonoBehaviour
    {
        /// <summary>Which color it follows: "Body", "Accent", or "Hat".</summary>
        public string kind;

        static readonly int Tint = Shader.PropertyToID("_Tint");
        /// <summary>
        /// One block shared by every part; it is read from each renderer before use, so that
        /// renderer's other properties are kept.
        /// </summary>
        static MaterialPropertyBlock _mpb;

        public void Apply(Color c)
        {
            Renderer r = GetComponent<Renderer>();
            if (r == null) return;
            if (_mpb == null) _mpb = new MaterialPropertyBlock();
            r.GetPropertyBlock(_mpb);
            _mpb.SetColor(Tint, c);
            r.SetPropertyBlock(_mpb);
        }

        /// <summary>Tint every part this instance owns: only parts whose nearest FodSockets
        /// is the root's own, so an item carried in the hand is left alone.</summary>
        public static void ApplySkin(GameObject root, uint body, uint accent, uint hat)
        {
            FodSockets sockets = root.GetComponentInParent<FodSockets>(true);
            foreach (FodTintPart p in root.GetComponentsInChildren<FodTintPart>(true))
            {
                // Parts under a different FodSockets, such as a held prop, belong to another asset
                // and keep their own tint.
                if (p.GetComponentInParent<FodSockets>(true) != sockets) continue;
                // Any kind other than Accent or Hat, including null, takes the body colour.
                p.Apply(Rgb(p.kind == "Accent" ? accent : p.kind == "Hat" ? hat : body));
            }
        }

        public static Color Rgb(uint c)
        {
            // Bits above 24 are ignored; alpha is always 1. Example: 0xFF8000 gives (1, 0.502, 0,
            // 1).
            return new Color(((c >> 16) & 0xFF) / 255f, ((c >> 8) & 0xFF) / 255f, (c & 0xFF) / 255f, 1f);
        }
    }
}
