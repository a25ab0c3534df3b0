// The frame loop the Unity player runs (host API, not Unity's): messages, coroutines, deferred destroys, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int stepIndex;

		public static void Step() {
			stepIndex++;
			FlushDestroys();
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (Live(b)) EnsureStarted(b);
			}
			// This runs one FixedUpdate per step. Unity runs it as many times as fixedDeltaTime
			// fits into the frame's time, which may be zero or several.
			if (Time.timeScale > 0) {
				foreach (MonoBehaviour b in behaviours.ToArray()) {
					if (Live(b)) EnsureStarted(b);
					if (Live(b)) Send(b, "FixedUpdate");
				}
				Physics.Step();
			}
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (Live(b)) EnsureStarted(b);
				if (Live(b)) Send(b, "Update");
			}
			RunCoroutines();
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (Live(b) && b.started) Send(b, "LateUpdate");
			}
			FlushDestroys();
		}

		// Destroys every object at once without calling scripts; registered resources stay.
		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			rigidbodies.Clear();
			pendingDestroy.Clear();
			Physics.Reset();
			Input.Clear();
			Time.timeScale = 1;
		}

		public static void SendMessageToAll(string method, params object[] args) {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.destroyed && b.go.activeInHierarchy && FindMethod(b.GetType(), method, args.Length) != null) {
					Send(b, method, args);
				}
			}
		}

		static bool Live(MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.enabledValue && b.go.activeInHierarchy;
		}

		static void EnsureStarted(MonoBehaviour b) {
			if (b.started) return;
			b.started = true;
			Send(b, "Start");
		}

		internal static void Register(Component c) {
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			if (c is Collider) colliders.Add((Collider)c);
			if (c is Rigidbody) rigidbodies.Add((Rigidbody)c);
		}

		static void Unregister(Component c) {
			if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			if (c is Collider) colliders.Remove((Collider)c);
			if (c is Rigidbody) rigidbodies.Remove((Rigidbody)c);
		}

		// The most derived declaration with that name taking args.Length or no parameters.
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			var key = (type, name, argc);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (m.Name != name || m.IsGenericMethod) continue;
					int n = m.GetParameters().Length;
					if (n == argc) {
						found = m;
						break;
					}
					if (n == 0 && found == null) found = m;
				}
			}
			methodCache[key] = found;
			return found;
		}

		// Calls a script method by name; an exception is logged and the frame goes on, as in Unity.
		internal static object Call(MonoBehaviour b, string name, params object[] args) {
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null) return null;
			try {
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			} catch (Exception e) {
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + name + ": " + inner);
			}
			return null;
		}

		internal static void Send(MonoBehaviour b, string name, params object[] args) {
			IEnumerator e = Call(b, name, args) as IEnumerator;
			if (e != null) b.StartCoroutine(e);
		}

		internal static void SendToObject(GameObject g, string name, object arg) {
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && b.awoken) Send(b, name, arg);
			}
		}

		internal static void AwakeComponent(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabledValue && !b.destroyed && b.go.activeInHierarchy) Send(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool active) {
			Activate(g, active, true);
		}

		static void Activate(GameObject g, bool active, bool root) {
			if (!root && !g.activeSelfValue) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (active) {
					if (!b.awoken) AwakeComponent(b);
					else if (b.enabledValue) Send(b, "OnEnable");
				} else {
					if (b.awoken && b.enabledValue) Send(b, "OnDisable");
					b.StopAllCoroutines();
				}
			}
			foreach (Transform t in g.tr.children.ToArray()) Activate(t.go, active, false);
		}

		static void RunCoroutines() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.destroyed || !b.go.activeInHierarchy) continue;
				foreach (Coroutine c in b.coroutines.ToArray()) {
					if (c.done || c.frame >= stepIndex) continue;
					// Any other yielded value, a WaitForSeconds too, resumes on the next step,
					// where Unity would wait for it.
					AsyncOperation op = c.waitFor as AsyncOperation;
					if (op != null && !op.isDone) continue;
					Coroutine inner = c.waitFor as Coroutine;
					if (inner != null && !inner.done) continue;
					StepCoroutine(b, c);
				}
			}
		}

		internal static void StepCoroutine(MonoBehaviour b, Coroutine c) {
			c.frame = stepIndex;
			c.waitFor = null;
			bool more = false;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Console.Error.WriteLine("Exception in coroutine of " + b.GetType().Name + ": " + e);
			}
			if (!more) {
				c.done = true;
				b.coroutines.Remove(c);
				return;
			}
			IEnumerator nested = c.routine.Current as IEnumerator;
			c.waitFor = nested != null ? b.StartCoroutine(nested) : c.routine.Current;
		}

		internal static void QueueDestroy(Object o) {
			if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}

		static void FlushDestroys() {
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null) {
				Teardown(g, g.activeInHierarchy);
				if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
				MarkDestroyed(g);
				return;
			}
			Component c = o as Component;
			// Destroying a Transform is ignored silently here, where Unity refuses it with an
			// error.
			if (c is Transform) return;
			if (c != null) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) {
					if (b.enabledValue && b.go.activeInHierarchy) Send(b, "OnDisable");
					Send(b, "OnDestroy");
					b.StopAllCoroutines();
				}
				c.go.components.Remove(c);
				c.destroyed = true;
				Unregister(c);
				return;
			}
			o.destroyed = true;
		}

		static void Teardown(GameObject g, bool active) {
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed || !b.awoken) continue;
				if (active && b.enabledValue) Send(b, "OnDisable");
				Send(b, "OnDestroy");
				b.StopAllCoroutines();
			}
			foreach (Transform t in g.tr.children.ToArray()) Teardown(t.go, active && t.go.activeSelfValue);
		}

		static void MarkDestroyed(GameObject g) {
			g.destroyed = true;
			objects.Remove(g);
			foreach (Component c in g.components) {
				c.destroyed = true;
				Unregister(c);
			}
			foreach (Transform t in g.tr.children) MarkDestroyed(t.go);
		}
	}

	public static class Time {
		public static float timeScale = 1;
		public static float fixedDeltaTime = 1f / 60;
	}
}
