// Stand-in for the Spine runtime (namespace Spine): skeleton data, skins, animations and the track-based AnimationState.
using System.Collections.Generic;

namespace Spine
{
	// An animation of a skeleton; only its name and length matter here.
	public class Animation
	{
		public string name;
		public float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }
		public float Duration { get { return duration; } }
	}

	// The animations a skeleton knows. The art is missing, so any name is known: an unlisted one gets defaultDuration.
	public class SkeletonData
	{
		public float defaultDuration = 1f;
		readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();

		public SkeletonData(float defaultDuration, IEnumerable<string> animations)
		{
			this.defaultDuration = defaultDuration;
			if (animations == null) return;
			// Each entry is "name" or "name=seconds".
			foreach (string a in animations)
			{
				if (string.IsNullOrEmpty(a)) continue;
				int eq = a.LastIndexOf('=');
				float d;
				if (eq > 0 && float.TryParse(a.Substring(eq + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
					m_Animations[a.Substring(0, eq)] = new Animation(a.Substring(0, eq), d);
				else
					m_Animations[a] = new Animation(a, defaultDuration);
			}
		}

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) return null;
			Animation a;
			if (!m_Animations.TryGetValue(animationName, out a))
				m_Animations[animationName] = a = new Animation(animationName, defaultDuration);
			return a;
		}
	}

	public class Skin
	{
		public string Name { get; private set; }
		public Skin(string name) { Name = name; }
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public Skin Skin { get; private set; }

		public Skeleton(SkeletonData data) { Data = data; }

		public void SetSkin(string skinName) { Skin = string.IsNullOrEmpty(skinName) ? null : new Skin(skinName); }

		// Bones, slots and attachments are not modelled, so the setup pose is already in place.
		public void SetToSetupPose() { }
		public void SetSlotsToSetupPose() { }
	}

	// One animation on a track: current, or queued behind the current one.
	public class TrackEntry
	{
		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop;
		// For the current entry: time left before it starts; for a queued entry: the previous entry's
		// time at which it takes over.
		public float Delay;
		public float TrackTime;
		public float TimeScale = 1f;
		public TrackEntry Next { get; internal set; }
		internal bool m_Completed;

		// Frame steps add up with rounding error, so the ends are compared with a little slack.
		internal const float Slack = 1e-4f;
		internal int Loops { get { return Animation.duration > 0f ? (int)((TrackTime + Slack) / Animation.duration) : 0; } }
		public bool IsComplete { get { return TrackTime + Slack >= Animation.duration; } }
		public override string ToString() { return Animation == null ? "<none>" : Animation.name; }
	}

	// Plays animations on numbered tracks. Each Update advances the tracks; an entry that reaches its
	// duration raises Complete (a looping one at each loop), then the queued entry takes over, or a
	// non-looping entry with nothing queued ends and leaves the track empty.
	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event CompleteDelegate Complete;

		public float TimeScale = 1f;
		public SkeletonData Data { get; private set; }
		readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data) { Data = data; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, Data.FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Queues an animation after the last one on the track. A delay of zero or less counts from the
		// end of the previous entry (its current loop, if it loops).
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = Data.FindAnimation(animationName), Loop = loop };
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				entry.Delay = delay > 0f ? delay : 0f;
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.Next != null) last = last.Next;
			if (delay <= 0f)
			{
				float d = last.Animation.duration;
				float loops = d > 0f && last.Loop ? (int)(last.TrackTime / d) + 1 : 1;
				delay = System.Math.Max(0f, d * loops + delay);
			}
			entry.Delay = delay;
			last.Next = entry;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (GetCurrent(trackIndex) != null) m_Tracks[trackIndex] = null;
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
			m_Tracks[trackIndex] = entry;
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < m_Tracks.Count; i++)
			{
				TrackEntry cur = m_Tracks[i];
				if (cur == null) continue;
				float step = delta * cur.TimeScale;
				if (cur.Delay > 0f)
				{
					cur.Delay -= step;
					if (cur.Delay > 0f) continue;
					step = -cur.Delay;
					cur.Delay = 0f;
				}
				int before = cur.Loops;
				cur.TrackTime += step;
				float d = cur.Animation.duration;
				int loops = 0;
				if (cur.Loop)
					loops = d > 0f ? cur.Loops - before : (step > 0f ? 1 : 0);
				else if (!cur.m_Completed && cur.IsComplete)
					loops = 1;
				if (!cur.Loop && loops > 0) cur.m_Completed = true;
				for (int n = 0; n < loops && m_Tracks[i] == cur; n++)
					if (Complete != null) Complete(this, i, d > 0f ? cur.Loops - loops + n + 1 : 1);
				if (m_Tracks[i] != cur) continue; // a handler changed the track
				TrackEntry next = cur.Next;
				if (next != null && cur.TrackTime + TrackEntry.Slack >= next.Delay)
				{
					next.TrackTime = cur.TrackTime - next.Delay;
					next.Delay = 0f;
					SetCurrent(i, next);
				}
				else if (next == null && cur.m_Completed)
					ClearTrack(i);
			}
		}
	}
}
