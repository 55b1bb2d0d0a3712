using FishOrDie.Core.Sim;
using UnityEngine;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// The water's single source of truth on the GPU side.
    ///
    /// The wave constants are PULLED from <see cref="WaterMath.Waves"/>, not typed twice, and the
    /// height queries go through the same waves — so the rendered surface and the gameplay agree.
    ///
    /// ExecuteAlways so the material is set up in Edit Mode too, before Play.
    /// </summary>
    [ExecuteAlways]
    public class WaterSurface : MonoBehaviour
    {
        public Material material;

        public static WaterSurface Instance { get; private set; }

        void OnEnable()
        {
            Instance = this;
            Push();
        }

        void OnDisable()
        {
            if (Instance == this) Instance = null;
        }

        public void Push()
        {
            if (material == null) return;
            var w = WaterMath.Waves;

            // Only the first two entries of WaterMath.Waves reach the shader.
            material.SetVector("_Wave0", new Vector4(w[0].DirX, w[0].DirZ, w[0].Amplitude, w[0].Wavelength));
            material.SetVector("_Wave1", new Vector4(w[1].DirX, w[1].DirZ, w[1].Amplitude, w[1].Wavelength));
            material.SetFloat("_Gravity", WaterMath.Gravity);
        }

        /// <summary>Play seconds. Zero in Edit Mode — the water still renders, it just does not move.</summary>
        public static float PlaySeconds => Application.isPlaying ? UnityEngine.Time.timeSinceLevelLoad : 0f;

        /// <summary>
        /// Uses the same wave function and time as the shader, so gameplay heights match what is
        /// rendered.
        /// </summary>
        public static float HeightAt(Vector3 worldPos)
            => WaterMath.HeightAt(worldPos.x, worldPos.z, PlaySeconds);

        /// <summary>
        /// Positive when the point is under the surface.
        /// </summary>
        public static float DepthAt(Vector3 worldPos) => HeightAt(worldPos) - worldPos.y;
    }
}
