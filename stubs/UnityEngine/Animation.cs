// Stand-in for the Unity engine: clip timing without curves. An Animation holds clip states whose time
// moves by deltaTime times speed each frame; clips that don't loop stop past their ends; events fire
// (SendMessage on the Animation's object) when the time passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationEvent {
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object {
		public float length;
		public WrapMode wrapMode;
		List<AnimationEvent> eventList = new List<AnimationEvent>();
		/// <summary>
		/// The length and wrap mode are set directly, whereas in Unity a clip's length is read-only
		/// and comes from its curves.
		/// </summary>
		public AnimationClip(string name, float length, WrapMode wrapMode) { this.name = name; this.length = length; this.wrapMode = wrapMode; }
		public AnimationEvent[] events { get { return eventList.ToArray(); } }
		public void AddEvent(AnimationEvent evt) { eventList.Add(evt); }
	}

	public class AnimationState {
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1;
		public int layer;
		internal bool enabled;
		public float length { get { return clip.length; } }
		public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip newClip, string newName) {
			states.Add(new AnimationState { clip = newClip, name = newName });
			if (clip == null) { clip = newClip; }
		}
		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		/// <summary>Starts the state and stops the others of its layer; a playing state is not rewound.</summary>
		public bool Play(string name) {
			AnimationState state = this[name];
			if (state == null) { return false; }
			foreach (AnimationState s in states) {
				if (s != state && s.layer == state.layer && s.enabled) { s.enabled = false; s.time = 0; }
			}
			state.enabled = true;
			return true;
		}
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>No weights are kept, so a cross-fade plays at once.</summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) { s.time = 0; } }

		internal void Tick() {
			foreach (AnimationState s in states.ToArray()) {
				if (!s.enabled) { continue; }
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				if (s.clip.wrapMode == WrapMode.Loop && s.length > 0) {
					while (s.time > s.length) { Fire(s, from, s.length); s.time -= s.length; from = 0; }
					while (s.time < 0) { Fire(s, from, 0); s.time += s.length; from = s.length; }
					Fire(s, from, s.time);
				} else if (s.time > s.length || s.time < 0) {
					Fire(s, from, Mathf.Clamp(s.time, 0, s.length));
					s.enabled = false;
					s.time = 0;
				} else {
					Fire(s, from, s.time);
				}
			}
		}
		void Fire(AnimationState s, float from, float to) {
			foreach (AnimationEvent e in s.clip.events) {
				bool passed = to >= from ? e.time > from && e.time <= to : e.time < from && e.time >= to;
				if (passed) { gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver); }
			}
		}

		internal override void CopyFrom(Component source, Dictionary<object, object> map) {
			Animation a = (Animation)source;
			clip = a.clip;
			enabled = a.enabled;
			states = a.states.ConvertAll(s => s.Copy());
		}
	}
}
