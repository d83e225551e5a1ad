// Stand-in for the Unity engine (UnityEngine): the frame loop that the engine itself would run. It
// keeps the live objects, calls the scripts' messages the way the engine calls them (Awake and
// OnEnable on creation and activation, Start before the first Update, Update, LateUpdate, OnDisable,
// OnDestroy), runs coroutines and Invoke, destroys objects at the end of the frame and loads the
// scenes that the start registers by name. Not part of Unity's API: the start and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of game time one frame lasts.</summary>
		public const float FrameTime = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
		static readonly List<MonoBehaviour> toWake = new List<MonoBehaviour>();
		static int building;

		class InvokeCall { public MonoBehaviour owner; public string method; public float due, repeat; }
		class PendingLoad { public string scene; public bool additive; public AsyncOperation operation; }

		public static int frameCount { get; private set; }

		/// <summary>Registers a scene by name; build creates its objects when it is loaded. A scene
		/// of the build that is not written has none: loading it says so.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}
		internal static bool HasScene(string name) { return scenes.ContainsKey(name); }
		internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

		/// <summary>Destroys every object and forgets every scene and timer: a new start of the engine.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
				if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
			scenes.Clear(); sceneOrder.Clear(); pendingLoads.Clear(); toWake.Clear();
			building = 0; frameCount = 0;
			Time.Reset();
			Application.Reset();
			Input.Reset();
			Resources.Reset();
			Store.AppStore.Reset();
		}

		/// <summary>Loads a scene now, as the engine does with the first scene of a build.</summary>
		public static void LoadFirstScene(string name) { LoadScene(name, false); }

		internal static void RequestLoad(string name, bool additive, AsyncOperation operation)
		{
			pendingLoads.Add(new PendingLoad { scene = name, additive = additive, operation = operation });
		}

		static void LoadScene(string name, bool additive)
		{
			if (scenes[name] == null)
			{
				Debug.LogError("Scene '" + name + "' is in the build but not written here: nothing is loaded.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToList())
					if (go.transform.parent == null && !go.root().dontDestroyOnLoad && !go.destroyed) DestroyNow(go);
				Application.loadedLevelName = name;
				Application.loadedLevel = SceneIndex(name);
			}
			Build(scenes[name]);
			foreach (GameObject go in objects.ToList())
				if (go.activeInHierarchy) go.SendMessage("OnLevelWasLoaded", Application.loadedLevel, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Creates objects with the engine's messages held back until all are made and
		/// their fields set, as when a scene or a prefab is read.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0) WakePending();
		}

		static void WakePending()
		{
			while (toWake.Count > 0)
			{
				MonoBehaviour m = toWake[0];
				toWake.RemoveAt(0);
				if (!m.destroyed && m.gameObject.activeInHierarchy) Wake(m);
			}
		}

		internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed).ToList(); }
		internal static void Register(GameObject go)
		{
			if (prefabs > 0) go.isPrefab = true;
			else objects.Add(go);
		}

		static int prefabs;

		/// <summary>Makes a prefab: an asset outside the scene that gets no messages and is found
		/// by no search, only copied by Instantiate.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			prefabs++;
			try { return build(); }
			finally { prefabs--; }
		}
		static GameObject root(this GameObject go) { return go.transform.root.gameObject; }

		internal static void ComponentAdded(Component c)
		{
			InitSerialized(c);
			if (!(c is MonoBehaviour m) || c.gameObject.isPrefab) return;
			if (building > 0) toWake.Add(m);
			else if (c.gameObject.activeInHierarchy) Wake(m);
		}

		static void Wake(MonoBehaviour m)
		{
			if (!m.awoken)
			{
				m.awoken = true;
				Call(m, "Awake", null);
			}
			if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy && !m.onEnableCalled)
			{
				m.onEnableCalled = true;
				Call(m, "OnEnable", null);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isPrefab) return;
			foreach (GameObject g in go.SelfAndDescendants(true).ToList())
			{
				if (g != go && !g.activeSelf) continue;
				foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (m.destroyed) continue;
					if (nowActive)
					{
						if (building > 0) toWake.Add(m);
						else Wake(m);
					}
					else
					{
						if (m.onEnableCalled)
						{
							m.onEnableCalled = false;
							Call(m, "OnDisable", null);
						}
						StopCoroutines(m, c => true);
					}
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour m, bool enabled)
		{
			if (enabled) Wake(m);
			else if (m.onEnableCalled)
			{
				m.onEnableCalled = false;
				Call(m, "OnDisable", null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList().AsEnumerable().Reverse()) DestroyComponent(c, go.activeInHierarchy);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour m)
			{
				if (m.onEnableCalled)
				{
					m.onEnableCalled = false;
					Call(m, "OnDisable", null);
				}
				if (m.awoken) Call(m, "OnDestroy", null);
				StopCoroutines(m, co => true);
				invokes.RemoveAll(i => i.owner == m);
			}
			c.destroyed = true;
		}

		/// <summary>Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, the
		/// message after rendering (nothing is drawn), then the destroys and scene loads asked for
		/// during the frame.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.Advance(FrameTime);
			Input.BeginFrame();
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour m in live)
				if (!m.started && IsRunning(m))
				{
					m.started = true;
					Call(m, "Start", null);
				}
			foreach (MonoBehaviour m in live) if (IsRunning(m) && m.started) Call(m, "FixedUpdate", null);
			foreach (MonoBehaviour m in live) if (IsRunning(m) && m.started) Call(m, "Update", null);
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour m in live) if (IsRunning(m) && m.started) Call(m, "LateUpdate", null);
			foreach (MonoBehaviour m in live) if (IsRunning(m) && m.started) Call(m, "OnRenderObject", null);
			EndOfFrame();
		}

		/// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++) Frame();
		}

		static void EndOfFrame()
		{
			foreach (var d in toDestroy.ToList())
				if (d.Value <= Time.time)
				{
					toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			foreach (PendingLoad load in pendingLoads.ToList())
			{
				pendingLoads.Remove(load);
				LoadScene(load.scene, load.additive);
				if (load.operation != null) load.operation.isDone = true;
			}
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			return objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static bool IsRunning(MonoBehaviour m) { return !m.destroyed && m.enabled && m.awoken && m.gameObject.activeInHierarchy; }

		/// <summary>Sends the engine's last message to every live script and ends the frame loop.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour m in LiveBehaviours()) if (!m.destroyed) Call(m, "OnApplicationQuit", null);
		}

		/// <summary>Tells every live script that the window gained or lost focus.</summary>
		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour m in LiveBehaviours()) if (IsRunning(m)) Call(m, "OnApplicationFocus", focus);
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == mi.GetBaseDefinition())));
				found = list.ToArray();
				methodCache[(type, name)] = found;
			}
			return found;
		}

		/// <summary>Calls a script's method by name, as the engine's messages do; false when the
		/// script has none.</summary>
		internal static bool Call(object target, string name, object value)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			if (methods.Length == 0) return false;
			MethodInfo mi = methods.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? methods[0];
			object[] args = mi.GetParameters().Length == 0 ? null : new[] { value };
			try
			{
				object result = mi.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour m) StartCoroutine(m, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static object Invoke(MonoBehaviour target, string name, object value)
		{
			MethodInfo[] methods = Methods(target.GetType(), name);
			if (methods.Length == 0) return null;
			MethodInfo mi = methods[0];
			return mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { value });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		/// <summary>Moves a coroutine on to its next yield, or ends it.</summary>
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			object y = c.routine.Current;
			c.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : -1f;
			c.waitFor = y as Coroutine;
			c.waitOperation = y as AsyncOperation;
			c.waitWww = y as WWW;
			if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
			c.frame = frameCount;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || c.frame == frameCount) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
				if (c.waitUntil >= 0 && Time.time < c.waitUntil) continue;
				if (c.waitFor != null && !c.waitFor.done) continue;
				if (c.waitOperation != null && !c.waitOperation.isDone) continue;
				if (c.waitWww != null && !c.waitWww.isDone) continue;
				Step(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(i => i.owner == owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.ToList())
			{
				if (!invokes.Contains(i) || i.due > Time.time || i.owner.destroyed) continue;
				if (i.repeat > 0) i.due += i.repeat;
				else invokes.Remove(i);
				Call(i.owner, i.method, null);
			}
		}

		/// <summary>Instantiate: a copy of a GameObject (or of a component's GameObject) and its
		/// children, with their components' serialized fields copied and references inside the copy
		/// pointed at the copy.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject result = null;
			Build(() =>
			{
				result = CloneTree(source, null, map);
				result.name = source.name + "(Clone)";
				foreach (var pair in map.Where(p => p.Key is Component).ToList())
					CopyFields(pair.Key, pair.Value, map);
				if (position.HasValue) result.transform.position = position.Value;
				if (rotation.HasValue) result.transform.rotation = rotation.Value;
			});
			return original is GameObject ? result : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.attachedTo = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Component c in go.components.Skip(1)) ComponentAdded(c);
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		/// <summary>The fields the engine serializes: public or [SerializeField], and not
		/// [NonSerialized], readonly or the engine's own.</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && IsCopiedStubType(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						yield return f;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), map));
		}

		/// <summary>As the engine's serializer leaves a new script: no serialized string, array,
		/// list or serializable class is null, in the script and in the classes it holds.</summary>
		static void InitSerialized(object target, int depth = 0)
		{
			if (depth > 4) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
					else if (IsSerializableClass(t)) value = Activator.CreateInstance(t);
					f.SetValue(target, value);
				}
				if (value is Array array && IsSerializableClass(t.GetElementType()))
					for (int i = 0; i < array.Length; i++)
					{
						if (array.GetValue(i) == null) array.SetValue(Activator.CreateInstance(t.GetElementType()), i);
						InitSerialized(array.GetValue(i), depth + 1);
					}
				else if (value != null && IsSerializableClass(t)) InitSerialized(value, depth + 1);
			}
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.Assembly.GetName().Name.StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static bool IsCopiedStubType(Type t)
		{
			return t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) return mapped;
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (value != null && IsSerializableClass(value.GetType()))
			{
				// The engine copies a serializable class by value, not by reference.
				object copy = Activator.CreateInstance(value.GetType());
				foreach (FieldInfo f in SerializedFields(value.GetType())) f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}
}
