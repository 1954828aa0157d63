// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// with Unity's null for destroyed objects, cloning by Instantiate, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Imitates Unity's object model in memory, so its behaviour differs from the engine in places.
	/// Instantiate clones a tree in two passes: it creates the components, then copies their fields
	/// through a map from each original to its clone. SendMessage and coroutines reach scripts by
	/// reflection.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object {
		internal bool destroyed;
		protected string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives only the name, whereas Unity's ToString adds the type in parentheses, as in "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) {
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = source.CloneTree(null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
				if (pair.Key is Component) { ((Component)pair.Value).CopyFrom((Component)pair.Key, map); }
			}
			clone.name = source.name + "(Clone)";
			clone.Register(false);
			return (Object)map[original];
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object o = Instantiate(original);
			Transform t = o is Component ? ((Component)o).transform : ((GameObject)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static void Destroy(Object obj) {
			if (obj) { Scene.pendingDestroy.Add(obj); }
		}
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// Marks the root when given a child object; Unity keeps only root objects and warns
			// for others.
			if (go != null) { go.transform.root.gameObject.keep = true; }
		}
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Scene.Objects()) {
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c) && c) { found.Add(c); }
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isPrefab;
		internal bool keep;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			objectName = name;
			transform = new Transform();
			Attach(transform);
			Scene.all.Add(this);
		}
		internal GameObject(string name, bool bare) { objectName = name; }

		public GameObject gameObject { get { return this; } }
		public bool CompareTag(string t) { return tag == t; }
		/// <summary>
		/// Matches the plain name only; Unity also reads a name containing slashes as a path
		/// through the hierarchy and skips inactive objects.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Scene.Objects()) {
				if (go.name == name) { return go; }
			}
			return null;
		}

		void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(req.type) == null) { AddComponent(req.type); }
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			c.Awake();
			return c;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) { return c; }
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : class {
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}
		void Collect<T>(List<T> found) where T : class {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) { found.Add(c as T); }
			}
			foreach (Transform child in transform.children) { child.gameObject.Collect(found); }
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>Calls the method of that name, private or inherited too, on every script of this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) { received |= mb.Call(methodName, value); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				// Writes an ordinary log line, whereas Unity reports a missing receiver as an
				// error.
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal GameObject CloneTree(Transform parent, Dictionary<object, object> map) {
			GameObject clone = new GameObject(name, true);
			clone.tag = tag;
			map[this] = clone;
			foreach (Component c in components) {
				if (c.destroyed) { continue; }
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				if (copy is Transform) { clone.transform = (Transform)copy; }
				map[c] = copy;
			}
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			clone.transform.SetParentRaw(parent);
			foreach (Transform child in transform.children) {
				if (!child.gameObject.destroyed) { child.gameObject.CloneTree(clone.transform, map); }
			}
			return clone;
		}

		/// <summary>Puts this tree into the scene (or out of it, as a prefab) and wakes its scripts.</summary>
		internal void Register(bool prefab) {
			isPrefab = prefab;
			if (!Scene.all.Contains(this)) { Scene.all.Add(this); }
			foreach (Transform child in transform.children) { child.gameObject.Register(prefab); }
			if (!prefab) {
				foreach (Component c in components.ToArray()) { c.Awake(); }
			}
		}
		internal bool InScene { get { return !isPrefab && !destroyed; } }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		internal virtual void Awake() { }

		static readonly string stubAssembly = typeof(Component).Assembly.FullName;
		/// <summary>
		/// Copies the fields a prefab carries: every field of the engine's own components, the serialized
		/// ones of scripts. References into the cloned tree point at the clones.
		/// </summary>
		internal virtual void CopyFrom(Component source, Dictionary<object, object> map) {
			for (Type t = GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				bool engine = t.Assembly.FullName == stubAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Scripts keep what Unity serializes: public fields, but no delegates or dictionaries.
					if (!engine && (!f.IsPublic || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>))) { continue; }
					f.SetValue(this, Remap(f.GetValue(source), map));
				}
			}
			if (source is Behaviour) { ((Behaviour)this).enabled = ((Behaviour)source).enabled; }
		}
		internal static object Remap(object value, Dictionary<object, object> map) {
			if (value == null) { return null; }
			object mapped;
			if (map.TryGetValue(value, out mapped)) { return mapped; }
			if (value is Array && value.GetType().GetElementType().IsClass) {
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) { a.SetValue(Remap(a.GetValue(i), map), i); }
				return a;
			}
			if (value is IList && value.GetType().IsGenericType) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in (IList)value) { list.Add(Remap(o, map)); }
				return list;
			}
			return value;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		internal int guiDepth;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) { return m; }
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
				}
			}
			methods[key] = m;
			return m;
		}
		/// <summary>Runs a message on this script; an IEnumerator result is started as a coroutine.</summary>
		internal bool Call(string name, object arg) {
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null) { return false; }
			object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
			object result;
			try {
				result = m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return true;
			}
			if (result is IEnumerator) { StartCoroutine((IEnumerator)result); }
			return true;
		}

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine };
			coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;

		/// <summary>Runs the routine to its next yield and notes when it may go on.</summary>
		internal void Step() {
			bool more;
			try {
				more = routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) { done = true; return; }
			resumeFrame = Time.frameCount + 1;
			resumeTime = 0;
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			if (wait != null) { resumeTime = Time.time + wait.seconds; }
		}
		internal bool Ready { get { return Time.frameCount >= resumeFrame && Time.time >= resumeTime - 1e-4f; } }
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal override void CopyFrom(Component source, Dictionary<object, object> map) { }

		internal void SetParentRaw(Transform p) {
			if (parentTransform != null) { parentTransform.children.Remove(this); }
			parentTransform = p;
			if (p != null) { p.children.Add(this); }
		}
		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { forward = worldPosition - position; }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
