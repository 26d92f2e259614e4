using Spine.Unity;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece that is collected by a collector; it is animated with Spine.
    /// </summary>
    public class Collectible : BoardBaseObject
    {
        public enum CollectibleAnimationType
        {
            GB_Idle,
            GB_Idle_Poke
        }

        [SerializeField]
        private SkeletonAnimation _skeleton;

        /// <summary>
        /// Plays the animation on track 0 at once, or queues it after the current one plus the
        /// delay.
        /// </summary>
        public void SpineAnimate(CollectibleAnimationType anim, bool loop, float delay, bool addToQueue)
        {
            if (addToQueue)
            {
                _skeleton.AnimationState.AddAnimation(0, anim.ToString(), loop, delay);
            }
            else
            {
                _skeleton.AnimationState.SetAnimation(0, anim.ToString(), loop);
            }
        }

        /// <summary>
        /// The piece is the idx-th of total pieces collected together (idx from 1).
        /// </summary>
        public void Collected(int idx, int total)
        {
            Events.Instance.Raise(new CollectEvent(_contentID, transform.position, 0f, null, Info.Color, default(Quaternion), false, idx, total));
            Matched();
        }
    }
}
