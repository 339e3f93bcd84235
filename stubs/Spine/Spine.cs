// Stand-in for spine-unity 3.x (Spine, Spine.Unity): animation state with tracks whose Complete fires after a fixed
// placeholder duration of 1 s of game time; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public string name;
        public string Name => name;
        public Animation(string name) { this.name = name; }
    }

    public class TrackEntry
    {
        public event TrackEntryDelegate Complete;
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        internal float lastTime = -1;   // track time at the previous update (-1 before the first)

        internal void OnComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        // Every animation's placeholder length, in seconds of game time.
        const float Duration = 1f;

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public readonly List<string> Played = new List<string>();   // names given to SetAnimation, in order
        public float TimeScale { get; set; } = 1;
        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Played.Add(animationName);
            return tracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;
        public void ClearTrack(int trackIndex) => tracks.Remove(trackIndex);
        public void ClearTracks() => tracks.Clear();

        // Advances every track; Complete (the entry's, then the state's) when an end is passed, each loop when looping.
        public void Update(float delta)
        {
            delta *= TimeScale;
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                var e = pair.Value;
                if (GetCurrent(pair.Key) != e) continue;
                float before = e.TrackTime;
                e.TrackTime += delta;
                bool done = e.Loop ? Ends(e.TrackTime) > Ends(before) : Ends(e.lastTime) < 1 && Ends(e.TrackTime) >= 1;
                e.lastTime = e.TrackTime;
                if (!done) continue;
                e.OnComplete();
                Complete?.Invoke(e);
            }
        }

        // Ends passed by a track time (within float error of an end counts as passed).
        static int Ends(float trackTime) => (int)((trackTime + 1e-4f) / Duration);
    }

    public class Skeleton
    {
        public void SetAttachment(string slotName, string attachmentName) { }
        public void SetToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;
        public Spine.AnimationState state;
        public Skeleton skeleton;

        void Awake() { state = new Spine.AnimationState(); skeleton = new Skeleton(); }
        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public float timeScale = 1;
        public Spine.AnimationState AnimationState { get; private set; }

        void Awake() { AnimationState = new Spine.AnimationState(); }
        void Update() => AnimationState.Update(Time.deltaTime * timeScale);
    }

    public class AtlasAsset : ScriptableObject
    {
        public Material[] materials;
    }
}
