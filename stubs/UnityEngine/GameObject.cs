// Stand-in for UnityEngine.GameObject: components, activation, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfValue = true;

		public void SendMessage(string methodName) {
			Engine.SendToObject(this, methodName, null);
		}

		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			objName = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return tr; }
		}

		public bool activeSelf {
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy {
			get {
				if (destroyed) return false;
				for (Transform t = tr; t != null; t = t.parentTr) {
					if (!t.go.activeSelfValue) return false;
				}
				return true;
			}
		}

		public bool GetActive() {
			return activeSelfValue;
		}

		public void SetActive(bool value) {
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActivationChanged(this, now);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Register(c);
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				RequireComponent r = (RequireComponent)a;
				if (r.type != null && GetComponent(r.type) == null) AddComponent(r.type);
			}
			if (activeInHierarchy) Engine.AwakeComponent(c);
			return c;
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			Collect(list, false);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			CollectChildren(list, includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> list = new List<T>();
			CollectChildren(list, includeInactive, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = tr; t != null; t = t.parentTr) {
				if (!t.go.activeInHierarchy) continue;
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		void Collect<T>(List<T> list, bool firstOnly) {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					list.Add((T)(object)c);
					if (firstOnly) return;
				}
			}
		}

		// Depth first, self included; without includeInactive only active objects count.
		bool CollectChildren<T>(List<T> list, bool includeInactive, bool firstOnly) {
			if (includeInactive || activeInHierarchy) {
				Collect(list, firstOnly);
				if (firstOnly && list.Count > 0) return true;
			}
			foreach (Transform child in tr.children.ToArray()) {
				if (child.go.CollectChildren(list, includeInactive, firstOnly)) return true;
			}
			return false;
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.objects) {
				if (go.objName == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}
}
