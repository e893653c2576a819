// Stand-in for the Spine runtime's SkeletonAnimator and Skeleton; not Spine's code.
namespace Spine
{
    /// <summary>Serializable here so that a cloned animator gets its own copy.</summary>
    [System.Serializable]
    public class Skeleton
    {
        public bool FlipX;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimator : UnityEngine.MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
    }
}
