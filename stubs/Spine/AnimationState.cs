// Stand-in for the spine-csharp runtime: AnimationState (tracks of animations, with the Start and End
// events), TrackEntry, Animation, Skeleton and Bone. Spine data files are art and are blank here, so
// every animation name exists and lasts Animation.BlankArtDuration seconds, and every bone name
// exists and stays at the skeleton's origin.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        /// <summary>
        /// The length in seconds of every named animation, as no skeleton data gives real ones.
        /// Tests may change it.
        /// </summary>
        public static float BlankArtDuration = 1f;

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class TrackEntry
    {
        internal float time;
        internal float lastTime = -1f;
        internal float endTime;
        internal bool loop;

        public Animation Animation { get; internal set; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;

        private List<TrackEntry> tracks = new List<TrackEntry>();

        /// <summary>
        /// Advances every track. A non-looping animation that reached its end on an earlier update
        /// is cleared now, which raises End (one update after the end, as Spine does).
        /// </summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null)
                {
                    continue;
                }
                current.time += delta;
                if (!current.loop && current.lastTime >= current.endTime)
                {
                    ClearTrack(i);
                    continue;
                }
                current.lastTime = current.time;
            }
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count)
            {
                return;
            }
            TrackEntry current = tracks[trackIndex];
            if (current == null)
            {
                return;
            }
            if (End != null)
            {
                End(this, trackIndex);
            }
            tracks[trackIndex] = null;
        }

        /// <summary>
        /// Ends what the track plays (End), then starts the animation from its beginning (Start).
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry();
            entry.Animation = new Animation(animationName, Animation.BlankArtDuration);
            entry.loop = loop;
            entry.endTime = entry.Animation.Duration;
            if (tracks[trackIndex] != null && End != null)
            {
                End(this, trackIndex);
            }
            tracks[trackIndex] = entry;
            if (Start != null)
            {
                Start(this, trackIndex);
            }
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            if (trackIndex >= tracks.Count)
            {
                return null;
            }
            return tracks[trackIndex];
        }
    }

    public class Bone
    {
        internal float worldX;
        internal float worldY;

        public float WorldX
        {
            get { return worldX; }
        }

        public float WorldY
        {
            get { return worldY; }
        }
    }

    public class Skeleton
    {
        private Dictionary<string, Bone> mBones = new Dictionary<string, Bone>();

        public Bone FindBone(string boneName)
        {
            Bone bone;
            if (!mBones.TryGetValue(boneName, out bone))
            {
                bone = new Bone();
                mBones.Add(boneName, bone);
            }
            return bone;
        }
    }
}
