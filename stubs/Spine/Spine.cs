// Stand-in for the Spine runtime (Spine: AnimationState, TrackEntry, Animation, SkeletonData) and
// Spine.Unity (SkeletonDataAsset, SkeletonAnimation, SkeletonGraphic, BoneFollowerGraphic). Tracks
// play their animations in game time, queued entries follow when their delay is up, and an
// animation's length comes from the skeleton data: one the data does not list is empty (length 0).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public float Duration { get; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class SkeletonData
    {
        public readonly List<Animation> Animations = new List<Animation>();
        public Animation FindAnimation(string animationName) { return Animations.FirstOrDefault(a => a.Name == animationName); }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float AnimationEnd { get; set; }
        internal TrackEntry Next { get; set; }
    }

    public class AnimationState
    {
        private static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);
        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { _data = data; }

        private TrackEntry GetCurrent(int trackIndex) { return trackIndex < _tracks.Count ? _tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animation, loop, 0f);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }
        /// <summary>Queues after the last entry of the track; a delay of 0 or less starts it when that one completes.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            while (last != null && last.Next != null) last = last.Next;
            if (last == null)
            {
                TrackEntry first = NewEntry(trackIndex, animation, loop, delay);
                SetCurrent(trackIndex, first);
                return first;
            }
            // A delay of 0 or less is added to the last entry's length, so -0.25 after a 1.5 s
            // animation gives 1.25 s; Spine also subtracts the mix duration and, for a looping
            // entry, waits out its current loop.
            if (delay <= 0f) delay = Math.Max(delay + last.AnimationEnd, 0f);
            TrackEntry entry = NewEntry(trackIndex, animation, loop, delay);
            last.Next = entry;
            return entry;
        }

        /// <summary>
        /// mixDuration is ignored: the track switches at once to the empty animation, where Spine
        /// fades the current one out over that time.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) { return SetAnimation(trackIndex, EmptyAnimation, false); }

        /// <summary>Advances every track by delta seconds.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry entry = _tracks[i];
                if (entry == null) continue;
                entry.TrackTime += delta;
                TrackEntry next = entry.Next;
                if (next != null && entry.TrackTime >= next.Delay)
                {
                    float over = entry.TrackTime - next.Delay;
                    next.Delay = 0f;
                    SetCurrent(i, next);
                    next.TrackTime = over;
                }
            }
        }

        private Animation Find(string animationName)
        {
            // An animation the data lacks, or any name when there is no data, becomes a new empty
            // one of length 0; Spine's by-name SetAnimation and AddAnimation throw an
            // ArgumentException instead.
            return _data?.FindAnimation(animationName) ?? new Animation(animationName, 0f);
        }

        private TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, float delay)
        {
            return new TrackEntry { Animation = animation, Loop = loop, Delay = delay, AnimationEnd = animation.Duration };
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            _tracks[trackIndex] = entry;
        }
    }
}

namespace Spine.Unity
{
    using UnityEngine;

    /// <summary>The skeleton asset: here, the names and lengths of its animations.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class AnimationInfo
        {
            public string name;
            public float duration;
        }

        public List<AnimationInfo> animations = new List<AnimationInfo>();

        public SkeletonData GetSkeletonData(bool quiet)
        {
            var data = new SkeletonData();
            foreach (AnimationInfo a in animations) data.Animations.Add(new Spine.Animation(a.name, a.duration));
            return data;
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] private Spine.AnimationState _state;

        public Spine.AnimationState AnimationState
        {
            get { return _state ?? (_state = new Spine.AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(true) : null)); }
        }

        private void Update() { AnimationState.Update(Time.deltaTime); }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] private Spine.AnimationState _state;

        public Spine.AnimationState AnimationState
        {
            get { return _state ?? (_state = new Spine.AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(true) : null)); }
        }

        private void Update() { AnimationState.Update(Time.deltaTime); }
    }

    /// <summary>Keeps its object on a bone of a SkeletonGraphic; bones are art, so it stays where it is put.</summary>
    public class BoneFollowerGraphic : MonoBehaviour { }
}
