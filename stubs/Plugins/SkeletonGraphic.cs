// Stand-in for Spine's UI skeleton animation: keeps the animation it is told to play.
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        public float TimeScale = 1f;
        public int TrackIndex;
        public string AnimationName;
        public bool Loop;

        /// <summary>
        /// Only records its arguments; Spine's method returns a TrackEntry and plays the named
        /// animation.
        /// </summary>
        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            AnimationName = animationName;
            Loop = loop;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public AnimationState AnimationState { get; private set; }
        public void Initialize(bool overwrite) { if (overwrite || AnimationState == null) AnimationState = new AnimationState(); }
    }
}
