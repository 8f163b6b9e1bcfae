// Stand-in for the Unity player loop: the host side of the engine stand-in (frames, scenes, prefabs, messages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// Host side of the engine stand-in: what Unity itself does. Used by host/ and tests only.
	public static class EngineHost
	{
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PersistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("SLOTS_DATA") ?? "slots-data");
		public static float FixedStep = 1 / 30f;
		public static event Action<string> Output;
		// Exceptions thrown by game code inside engine callbacks; caught and logged as Unity does.
		public static List<Exception> Exceptions = new List<Exception>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static double now;
		internal static int frame;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		static readonly Dictionary<string, KeyValuePair<int, Action>> scenes = new Dictionary<string, KeyValuePair<int, Action>>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Action, AsyncOperation>> pendingLoads = new List<KeyValuePair<Action, AsyncOperation>>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Due; public int Frame; }

		public static void Reset(int seed = 1)
		{
			// As when a scene ends, every live object gets OnDestroy (so scripts unsubscribe from the
			// game's singletons) before the new run's settings are made.
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			foreach (Object o in prefabs.Values) o.destroyed = true;
			objects.Clear();
			scenes.Clear();
			prefabs.Clear();
			pendingLoads.Clear();
			toDestroy.Clear();
			invokes.Clear();
			keysDown.Clear();
			keysPressed.Clear();
			Coroutines.all.Clear();
			Holoville.HOTween.HOTween.Clear();
			Caching.versions.Clear();
			now = 0;
			frame = 0;
			Random.Seed(seed);
			Exceptions.Clear();
		}

		public static void RegisterScene(string name, int index, Action build) { scenes[name] = new KeyValuePair<int, Action>(index, build); }

		public static void RegisterPrefab(string path, Object asset)
		{
			prefabs[path] = asset;
			GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
			if (go is not null) go.transform.root.gameObject.kept = true;
		}

		public static void Step()
		{
			if (WWW.downloading > 0) System.Threading.Thread.Sleep((int)(FixedStep * 1000));
			frame++;
			// Game time moves by exactly FixedStep each frame here, whatever the wall clock does;
			// in Unity frame lengths vary and Time.time follows the real time that has passed.
			now += FixedStep;
			keysDown = keysPressed;
			keysPressed = new HashSet<KeyCode>();
			// A Destroy from a host command (between frames) is done before the frame, as in Unity.
			DestroyQueued();
			RunSceneLoads();
			for (int pass = 0; pass < 5; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in LiveBehaviours())
				{
					if (mb.started || !mb.enabled || !IsLive(mb)) continue;
					any = mb.started = true;
					if (CallMessage(mb, "Start") is System.Collections.IEnumerator routine) Coroutines.Start(mb, routine, null);
				}
				if (!any) break;
			}
			// Only Update is sent each frame here; Unity also sends FixedUpdate and LateUpdate,
			// which no script receives in this loop.
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && mb.enabled && IsLive(mb)) CallMessage(mb, "Update");
			Coroutines.Run(false);
			RunInvokes();
			Holoville.HOTween.HOTween.Update(FixedStep);
			Coroutines.Run(true);
			DestroyQueued();
			objects.RemoveAll(go => go.destroyed);
			keysDown.Clear();
		}

		public static void RunFor(float seconds)
		{
			double end = now + seconds - 1e-6;
			while (now < end) Step();
		}

		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				MethodInfo m = FindMethod(mb.GetType(), "OnApplicationPause", 1);
				if (m != null && IsLive(mb)) Invoke(mb, m, new object[] { paused });
			}
		}

		public static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (IsLive(mb)) CallMessage(mb, "OnApplicationQuit");
			// Then the scene ends: every object, kept ones too, gets OnDisable and OnDestroy.
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.enabled && IsLive(mb)) CallMessage(mb, "OnDisable");
			foreach (GameObject root in Roots())
				DestroyNow(root);
		}

		public static List<GameObject> Roots() { return objects.FindAll(go => !go.destroyed && go.transform.parent is null); }

		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject root in Roots())
			{
				Transform t = root.name == parts[0] ? FindPath(root.transform, parts, 1) : null;
				if (t is not null) return t.gameObject;
			}
			return null;
		}

		static Transform FindPath(Transform t, string[] parts, int i)
		{
			if (i == parts.Length) return t;
			foreach (Transform child in t.children)
			{
				Transform found = child.name == parts[i] ? FindPath(child, parts, i + 1) : null;
				if (found is not null) return found;
			}
			return null;
		}

		public static string PathOf(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent is null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
		}

		// ---- engine internals used by the stand-ins ----

		internal static void Write(string line)
		{
			if (Output != null) Output(line);
			else Console.WriteLine(line);
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Write("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Report(e); }
		}

		static bool IsLive(MonoBehaviour mb) { return !mb.destroyed && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		// A method of a script (private ones and those of base scripts too) by name and parameter count.
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			(Type, string, int) key = (type, name, parameterCount);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters) { found = m; break; }
			methods[key] = found;
			return found;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (Exception e) { Report(e); return null; }
		}

		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			return m == null ? null : Invoke(mb, m, null);
		}

		internal static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			CallMessage(mb, "Awake");
		}

		// Awake for scripts that just became active; stop the coroutines of those that went inactive.
		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.destroyed || wasActive == go.activeInHierarchy) return;
			if (wasActive) StopTree(go);
			else AwakeTree(go);
		}

		static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) Awake(mb);
			foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
		}

		static void StopTree(GameObject go)
		{
			foreach (Component c in go.components)
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			foreach (Transform child in go.transform.children) StopTree(child.gameObject);
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (!go.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, hasValue ? 1 : 0) ?? FindMethod(mb.GetType(), name, hasValue ? 0 : 1);
				if (m == null) continue;
				received = true;
				Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = now + time, Frame = frame });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.Owner == owner && i.Method == method); }

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				if (entry.Owner.destroyed) { invokes.Remove(entry); continue; }
				if (entry.Frame >= frame || entry.Due > now + 1e-6 || !invokes.Remove(entry)) continue;
				MethodInfo m = FindMethod(entry.Owner.GetType(), entry.Method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.");
				else Invoke(entry.Owner, m, null);
			}
		}

		internal static void LoadLevel(string name)
		{
			KeyValuePair<int, Action> scene;
			if (scenes.TryGetValue(name, out scene)) pendingLoads.Add(new KeyValuePair<Action, AsyncOperation>(scene.Value, null));
			else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
		}

		internal static AsyncOperation LoadLevelAdditive(int index)
		{
			AsyncOperation op = new AsyncOperation();
			foreach (KeyValuePair<int, Action> scene in scenes.Values)
				if (scene.Key == index)
				{
					pendingLoads.Add(new KeyValuePair<Action, AsyncOperation>(scene.Value, op));
					return op;
				}
			Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered.");
			return op;
		}

		// A non-additive load drops the old scene's objects (all but the kept ones) before building.
		static void RunSceneLoads()
		{
			KeyValuePair<Action, AsyncOperation>[] loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (KeyValuePair<Action, AsyncOperation> load in loads)
			{
				if (load.Value == null)
				{
					foreach (GameObject root in Roots())
						if (!root.kept) DestroyNow(root);
					objects.RemoveAll(go => go.destroyed);
				}
				Guard(load.Key);
				if (load.Value != null) load.Value.doneFrame = frame;
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj is not null && !obj.destroyed && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		// A Destroy called from an OnDestroy run here waits for the next flush.
		static void DestroyQueued()
		{
			Object[] doomed = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in doomed) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.Detach();
				go.destroyed = true;
			}
			else if (obj is Component c)
			{
				if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
				else
				{
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
				}
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				invokes.RemoveAll(i => i.Owner == mb);
				// Only OnDestroy is sent here; Unity first sends OnDisable to an enabled behaviour
				// on an active object, which in this file only ApplicationQuit does.
				if (mb.awoken) CallMessage(mb, "OnDestroy");
			}
			c.destroyed = true;
		}
	}
}
