// Stands in for the engine: animation (values only; no clip ships, so nothing is posed).
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }

        /// <summary>
        /// Poses nothing, unlike Unity, which samples the clip onto the object at the given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer, float normalizedTime) { }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { }
    }
}
