// Stand-in for Unity (UnityEngine): Engine is not a Unity class; it is the host's driver of the scene and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();	// Start has run
		internal static long frame;

		// Exceptions thrown by Start, updates and coroutines: logged and the loop goes on, as in Unity
		public static readonly List<Exception> Errors = new List<Exception>();
		static readonly HashSet<string> reported = new HashSet<string>();

		const int Start = 0, FixedUpdate = 1, Update = 2, LateUpdate = 3;
		static readonly string[] loopNames = { "Start", "FixedUpdate", "Update", "LateUpdate" };
		static readonly Dictionary<Type, MethodInfo[]> loopMethods = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string), List<MethodInfo>> messageMethods = new Dictionary<(Type, string), List<MethodInfo>>();

		// The scene's live GameObjects (a copy: the scene may change while it is walked)
		public static IEnumerable<GameObject> Objects { get { return scene.ToArray(); } }

		// Empties the scene (its objects become destroyed) and sets time to 0
		public static void Reset() {
			foreach (GameObject go in scene) {
				go.destroyed = true;
				go.inScene = false;
				foreach (Component c in go.components) c.destroyed = true;
			}
			scene.Clear();
			behaviours.Clear();
			started.Clear();
			Coroutine.Clear();
			frame = 0;
			Time.time = 0f;
			Errors.Clear();
			reported.Clear();
		}

		// Takes an object and its children out of the scene to serve as a template for Instantiate (no updates, not found)
		public static void Prefab(GameObject go) {
			RemoveFromScene(go);
			foreach (Transform child in go.transform.children) Prefab(child.gameObject);
		}

		// One frame of 0.02 s: Start where due, FixedUpdate, physics, Update, coroutines, LateUpdate
		public static void Frame() {
			frame++;
			Time.time = (float)(frame * 0.02);
			Time.deltaTime = Time.fixedDeltaTime;
			Call(FixedUpdate);
			Physics.Simulate(Time.fixedDeltaTime);
			Call(Update);
			Coroutine.RunAll();
			Call(LateUpdate);
			behaviours.RemoveAll(b => b.destroyed || !b.go.inScene);
			started.RemoveWhere(b => b.destroyed || !b.go.inScene);
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / 0.02 - 0.001);
			for (int i = 0; i < frames; i++) Frame();
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.inScene && b.go.activeInHierarchy; }

		// Start once before the first update of a live behaviour, then the update itself
		static void Call(int which) {
			int count = behaviours.Count;
			for (int i = 0; i < count; i++) {
				MonoBehaviour b = behaviours[i];
				if (!started.Contains(b) && Live(b)) {
					started.Add(b);
					Run(b, Start);
				}
			}
			count = behaviours.Count;
			for (int i = 0; i < count; i++) {
				MonoBehaviour b = behaviours[i];
				if (started.Contains(b) && Live(b)) Run(b, which);
			}
		}

		static void Run(MonoBehaviour b, int which) {
			Type type = b.GetType();
			if (!loopMethods.TryGetValue(type, out MethodInfo[] methods)) {
				methods = new MethodInfo[loopNames.Length];
				for (int i = 0; i < methods.Length; i++) methods[i] = Methods(type, loopNames[i]).Find(m => m.GetParameters().Length == 0);
				loopMethods[type] = methods;
			}
			MethodInfo method = methods[which];
			if (method == null) return;
			try {
				if (method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine) b.StartCoroutine(routine);
			} catch (Exception e) {
				Report(e, type.Name + "." + loopNames[which]);
			}
		}

		// Methods of that name with no parameter or one, private ones and inherited ones too
		static List<MethodInfo> Methods(Type type, string name) {
			if (messageMethods.TryGetValue((type, name), out List<MethodInfo> found)) return found;
			found = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) found.Add(m);
			messageMethods[(type, name)] = found;
			return found;
		}

		// Calls the best fitting method of that name; false when there is none
		internal static bool Send(MonoBehaviour b, string name, object value) {
			MethodInfo best = null;
			int bestScore = 0;
			foreach (MethodInfo m in Methods(b.GetType(), name)) {
				ParameterInfo[] p = m.GetParameters();
				int score;
				if (p.Length == 0) score = value == null ? 3 : 2;
				else if (value == null) score = 1;
				else score = p[0].ParameterType.IsInstanceOfType(value) ? 4 : 0;
				if (score > bestScore) { best = m; bestScore = score; }
			}
			if (best == null) return false;
			object[] args = best.GetParameters().Length == 0 ? null : new object[] { value };
			if (best.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine) b.StartCoroutine(routine);
			return true;
		}

		internal static void Report(Exception e, string where) {
			Errors.Add(e);
			if (reported.Add(where + e.GetType().Name + e.Message)) Console.Error.WriteLine(where + ": " + e);
		}

		internal static void AddToScene(GameObject go) {
			go.inScene = true;
			scene.Add(go);
		}

		internal static void RemoveFromScene(GameObject go) {
			if (!go.inScene) return;
			go.inScene = false;
			scene.Remove(go);
		}

		internal static void Track(MonoBehaviour b) {
			if (b.go.inScene) behaviours.Add(b);
		}
	}
}
