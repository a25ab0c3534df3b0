using UnityEngine;
using UnityEngine.UI;

// Blank placeholder art: named empty objects carrying the components the scripts look up, as the
// Unity editor's scenes and prefabs would hold them.
public static class Placeholder {
	static GameObject prefabRoot;

	// Prefabs live under an inactive root, so they get no frame calls and Find does not see them.
	public static GameObject Prefab (string name) {
		if (!prefabRoot) {
			prefabRoot = new GameObject("prefabs");
			prefabRoot.SetActive(false);
		}
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(prefabRoot.transform, false);
		return obj;
	}

	public static GameObject Child (GameObject parent, string path) {
		Transform current = parent.transform;
		foreach (string part in path.Split('/')) {
			Transform next = current.Find(part);
			if (next == null) {
				next = new GameObject(part).transform;
				next.SetParent(current, false);
			}
			current = next;
		}
		return current.gameObject;
	}

	public static GameObject Button (GameObject parent, string path, MonoBehaviour target, string handler, object arg = null) {
		GameObject obj = Child(parent, path);
		obj.AddComponent<Image>();
		obj.AddComponent<Button>().onClick.AddPersistentListener(target, handler, arg);
		return obj;
	}

	public static Text Text (GameObject parent, string path) {
		return Child(parent, path).AddComponent<Text>();
	}

	public static T Add<T> (GameObject parent, string path) where T : Component {
		return Child(parent, path).AddComponent<T>();
	}
}
