// Stands in for the engine: cameras (projection maths are real; nothing renders), lights and particles (values only).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.Objects)
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// Taken from the screen even when targetTexture is set, whereas Unity uses the render
        /// target's width and height for a camera that draws into a texture.
        /// </summary>
        float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        /// <summary>Pixels from the bottom left, z in metres in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * t * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (z * t) + 1f) * 0.5f * Screen.height, l.z);
        }
    }

    public enum LightType { Directional = 1, Point = 2 }
    public enum LightShadows { None, Soft = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
    }

    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemShapeType { Cone = 4 }
    public enum ParticleSystemRenderMode { Billboard, Mesh = 4 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            internal float constantMin, constantMax;
        }

        public sealed record MainModule
        {
            public bool playOnAwake { get; set; } = true;
            public bool loop { get; set; } = true;
            public float startLifetime { get; set; } = 5f;
            public float startSpeed { get; set; } = 5f;
            public float startSize { get; set; } = 1f;
            public Color startColor { get; set; } = Color.white;
            public float gravityModifier { get; set; }
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public int maxParticles { get; set; } = 1000;
        }

        public sealed record EmissionModule { public bool enabled { get; set; } = true; }

        public sealed record ShapeModule
        {
            public bool enabled { get; set; } = true;
            public ParticleSystemShapeType shapeType { get; set; } = ParticleSystemShapeType.Cone;
            public float angle { get; set; } = 25f;
            public float radius { get; set; } = 1f;
        }

        public sealed record RotationOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxCurve z { get; set; }
        }

        public MainModule main { get; private set; } = new MainModule();
        public EmissionModule emission { get; private set; } = new EmissionModule();
        public ShapeModule shape { get; private set; } = new ShapeModule();
        public RotationOverLifetimeModule rotationOverLifetime { get; private set; } = new RotationOverLifetimeModule();

        internal override void CloneFixup()
        {
            main = main with { };
            emission = emission with { };
            shape = shape with { };
            rotationOverLifetime = rotationOverLifetime with { };
        }

        /// <summary>Particles are not simulated.</summary>
        public void Emit(int count) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum IndexFormat { UInt32 = 1 }

    public struct ScriptableRenderContext { }

    /// <summary>Nothing renders, so no rendering callback is raised.</summary>
    public static class RenderPipelineManager
    {
        public static event System.Action<ScriptableRenderContext, System.Collections.Generic.List<Camera>> beginContextRendering;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }

    public sealed class UniversalAdditionalCameraData : Component
    {
        public CameraRenderType renderType { get; set; }
        public bool renderPostProcessing { get; set; }
        public System.Collections.Generic.List<Camera> cameraStack { get; } = new System.Collections.Generic.List<Camera>();
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
            => camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}
