// Stand-in for the Unity player's core: the one world of objects, the frame loop, coroutines, Invoke, Destroy and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> m_Roots = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
		static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingScene;
		static float s_FixedTime;
		static readonly List<Action> s_Posted = new List<Action>();
		public static int FrameCount { get; private set; }
		/// <summary>
		/// Each frame is handed this fixed FrameTime, whereas Unity's frame time follows the real
		/// clock.
		/// </summary>
		public static float FrameTime = 1f / 30f;
		public static string CurrentScene { get; private set; } = "";
		public static event Action<string> SceneLoaded;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		// Empties the world: a fresh engine, as a new start of the player.
		public static void Reset()
		{
			foreach (GameObject go in m_Roots.ToArray()) DestroyNow(go);
			m_Roots.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_Started.Clear();
			s_PendingScene = null;
			s_FixedTime = 0f;
			s_Posted.Clear();
			SceneLoaded = null;
			CurrentScene = "";
			FrameCount = 0;
			Time.Reset();
			Input.Reset();
			Random.Reset();
			Application.Reset();
			Resources.Reset();
			Caching.ClearCache();
		}

		// Runs at the start of the next frame, as a message from the device arrives.
		public static void Post(Action action) { s_Posted.Add(action); }

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
		public static IEnumerable<string> Scenes { get { return s_Scenes.Keys; } }

		internal static void LoadScene(string name)
		{
			if (!s_Scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			s_PendingScene = name;
		}

		// Loads the named scene now: destroys what is not kept, then builds the scene's root objects.
		public static void OpenScene(string name)
		{
			foreach (GameObject go in m_Roots.ToArray())
				if (!go.m_Kept) DestroyNow(go);
			CurrentScene = name;
			SceneLoaded?.Invoke(name);
			s_Scenes[name]();
		}

		internal static void Register(GameObject go) { m_Roots.Add(go); }

		internal static IEnumerable<Transform> Walk(Transform t)
		{
			if (t == null) yield break;
			yield return t;
			foreach (Transform c in t.m_Children.ToArray())
				foreach (Transform d in Walk(c)) yield return d;
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return m_Roots.ToArray().SelectMany(r => Walk(r.transform)).Select(t => t.m_GameObject).Where(g => g.IsAlive);
		}

		internal static IEnumerable<Component> LiveComponents(bool activeOnly)
		{
			return AllObjects().Where(g => !activeOnly || g.activeInHierarchy).SelectMany(g => g.m_Components.ToArray()).Where(c => c.IsAlive);
		}

		public static IEnumerable<GameObject> ActiveObjects() { return AllObjects().Where(g => g.activeInHierarchy); }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				foreach (GameObject r in m_Roots.ToArray())
				{
					if (r.name != path.Substring(0, i) || !r.activeInHierarchy) continue;
					Transform t = r.transform.Find(path.Substring(i + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			return ActiveObjects().FirstOrDefault(g => g.name == name);
		}

		internal static void SetAsset(GameObject go, bool asset)
		{
			foreach (Transform t in Walk(go.transform)) t.m_GameObject.m_IsAsset = asset;
			if (asset) m_Roots.Remove(go);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			s_Methods[(type, name)] = m;
			return m;
		}

		internal static object Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return null;
			int n = m.GetParameters().Length;
			object[] args = n == 0 ? null : new object[] { arg };
			object r = Invoke(m, c, args);
			if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
			return r;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
		}

		// A component joins its GameObject: Awake and OnEnable at once when the object is active.
		internal static void Added(Component c)
		{
			if (c.m_GameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, "Awake");
			}
			if (c.IsAlive && (!(c is Behaviour b) || b.m_Enabled)) Call(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool before)
		{
			bool now = go.activeInHierarchy;
			if (now == before) return;
			foreach (Transform t in Walk(go.transform))
			{
				GameObject g = t.m_GameObject;
				if (!g.m_ActiveSelf) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					if (now) Wake(c);
					else if (c.m_Awoken && (!(c is Behaviour b) || b.m_Enabled)) Call(c, "OnDisable");
				}
			}
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).m_GameObject;
			var map = new Dictionary<object, object>();
			GameObject copy = CloneTree(src, map);
			foreach (var pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeInHierarchy)
				foreach (Transform t in Walk(copy.transform))
					if (t.m_GameObject.activeInHierarchy)
						foreach (Component c in t.m_GameObject.m_Components.ToArray()) Wake(c);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType());
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CloneTree(child.m_GameObject, map);
				m_Roots.Remove(cc);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			// Every instance field, private and unserialized ones included, is copied onto the new
			// component, whereas Unity's Instantiate copies only serialized fields; readonly
			// fields keep the values the new instance was built with.
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		// A serialized list or array is the copy's own, as Unity makes it; references into the copied tree point at the copies.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object mapped)) return mapped;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			// Any other reference, such as an instance of a serializable class, is shared with the
			// original here, whereas Unity's Instantiate gives the copy its own instance.
			return v;
		}

		internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform t in Walk(go.transform).Reverse())
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						if (active && c.m_Awoken && t.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.m_Enabled)) Call(c, "OnDisable");
						if (c.m_Awoken) Call(c, "OnDestroy");
						c.m_Destroyed = true;
						t.m_GameObject.m_Destroyed = true;
					}
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				m_Roots.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.m_GameObject); return; }
				if (c.m_Awoken && c.m_GameObject.activeInHierarchy) Call(c, "OnDisable");
				if (c.m_Awoken) Call(c, "OnDestroy");
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			if (routine == null) { co.m_Done = true; return co; }
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && which(c)).ToArray())
			{
				c.m_Done = true;
				s_Coroutines.Remove(c);
			}
		}

		static bool Waiting(object w)
		{
			switch (w)
			{
				case null: return false;
				case WaitForSeconds s: return Time.time < s.m_Until;
				case Coroutine c: return !c.m_Done;
				case CustomYieldInstruction y: return y.keepWaiting;
				case AsyncOperation op: return !op.isDone;
				default: return false;
			}
		}

		// Runs a coroutine to its next yield that must wait.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); return; }
				if (co.m_Waiting != null)
				{
					if (Waiting(co.m_Waiting)) return;
					co.m_Waiting = null;
				}
				bool more;
				try { more = co.m_Routine.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); more = false; }
				if (!more) { Finish(co); return; }
				object y = co.m_Routine.Current;
				if (y is IEnumerator nested) y = StartCoroutine(co.m_Owner, nested, null);
				if (y is WaitForSeconds w) w.m_Until = Time.time + w.m_Seconds;
				co.m_Waiting = y ?? (object)NextFrame;
				// A yield of any other value, such as 0, does not wait here and the routine goes
				// on in the same frame, whereas Unity waits a frame for any non-null yield it does
				// not recognise.
				if (y == null || y is WaitForSeconds || Waiting(y)) return;
			}
		}

		static readonly object NextFrame = new object();

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(e => e.owner == (object)owner && e.method == method);
		}

		internal static void SendMessage(GameObject go, string method, object value, bool hasValue, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c.IsAlive || FindMethod(c.GetType(), method) == null) continue;
				found = true;
				Call(c, method, value, hasValue);
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		static bool Runs(Component c)
		{
			return c.IsAlive && c is MonoBehaviour b && b.m_Enabled && c.m_GameObject.activeInHierarchy;
		}

		// One frame of the player: Start, FixedUpdate for each fixed step the frame passed, Update, coroutines, Invoke, LateUpdate,
		// then the end-of-frame destroys and scene load.
		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			foreach (Action a in s_Posted.ToArray())
			{
				s_Posted.Remove(a);
				a();
			}
			foreach (Component c in LiveComponents(true).ToArray())
				if (Runs(c) && s_Started.Add((MonoBehaviour)c)) Call(c, "Start");
			for (; s_FixedTime + Time.fixedDeltaTime <= Time.time; s_FixedTime += Time.fixedDeltaTime)
				foreach (Component c in LiveComponents(true).ToArray())
					if (Runs(c) && s_Started.Contains((MonoBehaviour)c)) Call(c, "FixedUpdate");
			foreach (Component c in LiveComponents(true).ToArray())
				if (Runs(c) && s_Started.Contains((MonoBehaviour)c)) Call(c, "Update");
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Waiting == NextFrame) co.m_Waiting = null;
				Step(co);
			}
			foreach (InvokeEntry e in s_Invokes.Where(e => e.time <= Time.time).ToArray())
			{
				if (e.repeat > 0f) e.time += e.repeat; else s_Invokes.Remove(e);
				if (e.owner == null) { s_Invokes.Remove(e); continue; }
				// As in Unity, an Invoke runs on an inactive object too (only coroutines stop).
				Call(e.owner, e.method);
			}
			foreach (Component c in LiveComponents(true).ToArray())
				if (Runs(c) && s_Started.Contains((MonoBehaviour)c)) Call(c, "LateUpdate");
			foreach (var d in s_DestroyQueue.Where(d => d.time <= Time.time).ToArray())
			{
				s_DestroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			Input.EndFrame();
			FrameCount++;
			if (s_PendingScene != null)
			{
				string name = s_PendingScene;
				s_PendingScene = null;
				OpenScene(name);
			}
		}
	}
}
