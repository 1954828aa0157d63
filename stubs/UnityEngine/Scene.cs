// Stand-in for the Unity engine: the scene, the frame loop and the player's services (Application,
// Time, Screen, Debug, PlayerPrefs, Resources).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	/// <summary>
	/// What the Unity player does around the scripts: it keeps the scene, builds scenes through the
	/// builder that the start registers, and runs frames.
	/// </summary>
	public static class Scene {
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>Builds the named scene's objects; set by the start.</summary>
		public static Action<string> builder;

		internal static List<GameObject> Objects() {
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in all) { if (go.InScene) { list.Add(go); } }
			return list;
		}

		/// <summary>Takes an object out of every scene: it is kept, gets no messages and is only cloned.</summary>
		public static T MakePrefab<T>(T obj) where T : Object {
			GameObject go = obj is Component ? (obj as Component).gameObject : obj as GameObject;
			go.Register(true);
			prefabs[go.name] = go;
			return obj;
		}
		internal static GameObject FindPrefab(string name) {
			GameObject go;
			return prefabs.TryGetValue(name, out go) ? go : null;
		}

		/// <summary>Starts the player at a scene.</summary>
		internal static bool Loading { get { return pendingLevel != null; } }

		/// <summary>Sends a message to every object in the scene.</summary>
		internal static void Broadcast(string message, object value) {
			foreach (GameObject go in Objects()) {
				if (!go.destroyed) { go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver); }
			}
		}

		public static void Load(string level) {
			Application.loadedLevelName = level;
			Debug.Log("scene " + level);
			builder(level);
		}

		/// <summary>Quitting destroys what is left, as the player does.</summary>
		public static void Quit() {
			foreach (GameObject go in Objects()) { DestroyNow(go); }
		}

		/// <summary>Clears everything but the prefabs, for a fresh start in the same process.</summary>
		public static void Reset() {
			Quit();
			Network.Disconnect();
			Network.isMessageQueueRunning = true;
			Network.incomingPassword = "";
			Network.maxConnections = 32;
			all.RemoveAll(go => !go.isPrefab);
			pendingDestroy.Clear();
			pendingLevel = null;
			Input.Reset();
			GUI.Reset();
			Time.frameCount = 0;
			Time.time = 0;
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Objects()) {
				foreach (Component c in go.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed) { list.Add(mb); }
				}
			}
			return list;
		}
		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.gameObject.InScene; }

		/// <summary>One frame: Start, Update, coroutines, animation, LateUpdate, triggers, OnGUI, then destroys and scene loads.</summary>
		public static void Frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Network.Poll();
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.started && mb.enabled && Live(mb)) { mb.started = true; mb.Call("Start", null); }
			}
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.started && mb.enabled && Live(mb)) { mb.Call("Update", null); }
			}
			foreach (MonoBehaviour mb in Behaviours()) {
				foreach (Coroutine c in mb.coroutines.ToArray()) {
					if (!c.done && Live(mb) && c.Ready) { c.Step(); }
				}
				mb.coroutines.RemoveAll(c => c.done);
			}
			foreach (GameObject go in Objects()) {
				foreach (Component c in go.components.ToArray()) { if (c is Animation && !c.destroyed) { ((Animation)c).Tick(); } }
			}
			foreach (MonoBehaviour mb in Behaviours()) {
				if (mb.started && mb.enabled && Live(mb)) { mb.Call("LateUpdate", null); }
			}
			Collider.SendTriggers();
			GUI.RunFrame(Behaviours());
			Input.EndFrame();
			EndFrame();
		}

		static void EndFrame() {
			while (pendingDestroy.Count > 0) {
				List<Object> batch = new List<Object>(pendingDestroy);
				pendingDestroy.Clear();
				foreach (Object o in batch) { DestroyNow(o); }
			}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in Objects()) {
					if (go.transform.parent == null && !go.keep) { DestroyNow(go); }
				}
				Load(level);
				foreach (GameObject go in Objects()) {
					if (go.keep) { go.SendMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver); }
				}
			}
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) { return; }
			GameObject go = o as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) { DestroyNow(child.gameObject); }
				foreach (Component c in go.components.ToArray()) { DestroyNow(c); }
				go.destroyed = true;
				go.transform.SetParentRaw(null);
				all.Remove(go);
				return;
			}
			Component comp = (Component)o;
			if (comp is MonoBehaviour) { ((MonoBehaviour)comp).Call("OnDestroy", null); }
			comp.destroyed = true;
			if (!(comp is Transform)) { comp.gameObject.components.Remove(comp); }
		}
	}

	public static class Time {
		/// <summary>
		/// Each frame advances the clock by a fixed 1/60 s here, whereas Unity reports the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen {
		/// <summary>
		/// The screen is fixed at 1920 by 1080 pixels here, whereas Unity reports the size of the
		/// actual window or display.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception e) { Console.WriteLine(e); }
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(string name) { Scene.pendingLevel = name; }
		/// <summary>
		/// This only prints the address, where Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open " + url); }
	}

	/// <summary>Kept as lines of KEY=VALUE in a file under the user's home.</summary>
	public static class PlayerPrefs {
		/// <summary>
		/// Unity keeps these values in a place set per platform and also writes them when the
		/// player quits; here nothing reaches the file until Save is called.
		/// </summary>
		static string FilePath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs"); } }
		static Dictionary<string, string> values;
		static string loadedFrom;
		static Dictionary<string, string> Values {
			get {
				if (loadedFrom != FilePath) {
					loadedFrom = FilePath;
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							int eq = line.IndexOf('=');
							if (eq > 0) { values[line.Substring(0, eq)] = line.Substring(eq + 1); }
						}
					}
				}
				return values;
			}
		}
		public static string GetString(string key, string defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static int GetInt(string key, int defaultValue) {
			int i;
			return int.TryParse(GetString(key, null), out i) ? i : defaultValue;
		}
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) { lines.Add(pair.Key + "=" + pair.Value); }
			File.WriteAllLines(FilePath, lines);
		}
	}

	/// <summary>Loads the placeholder PNGs that sit in a Resources folder beside the program.</summary>
	public static class Resources {
		/// <summary>
		/// Only PNG files are found, and the result is an empty Texture2D whose size comes from the
		/// width and height fields of the PNG header, whereas Unity's Resources.Load returns any
		/// kind of asset with its content.
		/// </summary>
		public static Object Load(string path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists(file)) { return null; }
			byte[] header = new byte[24];
			using (FileStream s = File.OpenRead(file)) { s.ReadExactly(header, 0, 24); }
			int w = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
			int h = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
			Texture2D t = new Texture2D(w, h);
			t.name = Path.GetFileName(path);
			return t;
		}
	}
}
