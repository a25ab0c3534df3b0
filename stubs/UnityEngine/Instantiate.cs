// Stand-in for Unity's Instantiate: clones a hierarchy and copies the fields Unity serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	static class Cloner {
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).go;
			if (src == null) {
				Object copy = (Object)CreateInstance(original.GetType());
				CopyFields(original, copy, typeof(Object), new Dictionary<Object, Object>(), 0);
				copy.objName = original.objName + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			clone.objName = src.objName + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, BaseOf(pair.Key), map, 0);
			}
			if (parent != null) {
				clone.tr.parentTr = parent;
				parent.children.Add(clone.tr);
			}
			if (placed) {
				clone.tr.position = pos;
				clone.tr.rotation = rot;
			} else if (parent == null) {
				clone.tr.localPos = src.tr.position;
				clone.tr.localRot = src.tr.rotation;
			}
			if (clone.activeInHierarchy) Engine.ActivationChanged(clone, true);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.objName);
			g.layer = src.layer;
			g.activeSelfValue = src.activeSelfValue;
			g.tr.localPos = src.tr.localPos;
			g.tr.localRot = src.tr.localRot;
			g.tr.localScl = src.tr.localScl;
			map[src] = g;
			map[src.tr] = g.tr;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				if (c is Behaviour) ((Behaviour)n).enabledValue = ((Behaviour)c).enabledValue;
				g.components.Add(n);
				Engine.Register(n);
				map[c] = n;
			}
			foreach (Transform t in src.tr.children) {
				GameObject child = CloneTree(t.go, map);
				child.tr.parentTr = g.tr;
				g.tr.children.Add(child.tr);
			}
			return g;
		}

		static Type BaseOf(Object o) {
			if (o is MonoBehaviour) return typeof(MonoBehaviour);
			if (o is Behaviour) return typeof(Behaviour);
			return typeof(Component);
		}

		static bool IsEngine(Type t) {
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		// Copies the fields of the types between the object's own type and stopAt (excluded).
		static void CopyFields(object src, object dst, Type stopAt, Dictionary<Object, Object> map, int depth) {
			for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType) {
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					object value;
					if (CopyValue(f.GetValue(src), f.FieldType, map, engine, depth, out value)) f.SetValue(dst, value);
				}
			}
		}

		// False for a field Unity would not keep: the clone's own initial value stays.
		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, bool engine, int depth, out object result) {
			result = v;
			if (typeof(Object).IsAssignableFrom(type)) {
				Object o = v as Object;
				Object mapped;
				if ((object)o != null && map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			if (type == typeof(string)) {
				if (v == null && !engine) result = string.Empty;
				return true;
			}
			if (type.IsValueType) return true;
			if (depth > 10) return false;
			if (type.IsArray) {
				Type elem = type.GetElementType();
				if (type.GetArrayRank() != 1 || !IsSerializable(elem)) return false;
				Array a = v as Array;
				if (a == null) {
					result = engine ? null : Array.CreateInstance(elem, 0);
					return true;
				}
				Array copy = Array.CreateInstance(elem, a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e;
					CopyValue(a.GetValue(i), elem, map, engine, depth + 1, out e);
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type elem = type.GetGenericArguments()[0];
				if (!IsSerializable(elem)) return false;
				IList list = (IList)Activator.CreateInstance(type);
				if (v == null) {
					result = engine ? null : list;
					return true;
				}
				foreach (object item in (IList)v) {
					object e;
					CopyValue(item, elem, map, engine, depth + 1, out e);
					list.Add(e);
				}
				result = list;
				return true;
			}
			if (IsPlainSerializable(type)) {
				if (v == null) {
					result = engine ? null : CreateInstance(type);
					return true;
				}
				// Keeps the value's runtime type, so a subclass stays a subclass; Unity's
				// serializer, outside SerializeReference, rebuilds such a field as its declared
				// type and drops the subclass's extra fields.
				object copy = CreateInstance(v.GetType());
				CopyFields(v, copy, typeof(object), map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}

		static bool IsSerializable(Type t) {
			return typeof(Object).IsAssignableFrom(t) || t == typeof(string) || t.IsValueType || IsPlainSerializable(t);
		}

		static bool IsPlainSerializable(Type t) {
			return t.IsClass && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CreateInstance(Type t) {
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
				return Activator.CreateInstance(t, true);
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
