// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject {
			get { return go; }
		}

		public Transform transform {
			get { return go.tr; }
		}

		public override string name {
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() {
			return go.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() {
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return go.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>() {
			return go.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component {
		internal bool enabledValue = true;

		public bool enabled {
			get { return enabledValue; }
			set {
				if (value == enabledValue) return;
				enabledValue = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && go.activeInHierarchy) {
					Engine.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static void print(object message) {
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(routine);
			coroutines.Add(c);
			Engine.StepCoroutine(this, c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName) {
			object r = Engine.Call(this, methodName);
			IEnumerator e = r as IEnumerator;
			return e == null ? null : StartCoroutine(e);
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}
	}

	public class YieldInstruction {
	}

	public class AsyncOperation : YieldInstruction {
		public virtual bool isDone {
			// This is always done here, where Unity keeps it false until the operation finishes.
			get { return true; }
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal object waitFor;
		internal int frame;
		internal bool done;

		internal Coroutine(IEnumerator routine) {
			this.routine = routine;
		}
	}
}
