// Stand-in for UnityEngine.Object: Unity's null, names, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int nextID = 1;
		internal int instanceID = nextID++;
		internal bool destroyed;
		internal string objName = string.Empty;

		public virtual string name {
			get { return objName; }
			set { objName = value; }
		}

		public static implicit operator bool(Object o) {
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			if (other == null) return destroyed;
			Object o = other as Object;
			return (object)o != null && this == o;
		}

		public override int GetHashCode() {
			return instanceID;
		}

		public override string ToString() {
			if (destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) {
			if (!obj) return;
			Engine.QueueDestroy(obj);
		}

		// Components of active objects only, as in Unity.
		public static T[] FindObjectsOfType<T>() where T : Object {
			// Only components are matched here, so asking for GameObject gives an empty array,
			// unlike Unity, which also finds the active GameObjects.
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.objects) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components) {
					if (c is T && !c.destroyed) found.Add((T)(Object)c);
				}
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) {
			return Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent) {
			return Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}
	}
}
