// Stand-in for the engine parts the scripts only set and read: renderers, assets, animation, audio, settings, logging.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type type;

		public RequireComponent(Type type) {
			this.type = type;
		}
	}

	public class Material : Object {
		public Color color = Color.white;

		public Material() {
		}

		public Material(Material source) {
			color = source.color;
			objName = source.objName;
		}
	}

	public class Sprite : Object {
	}

	public class AudioClip : Object {
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset(string text) {
			this.text = text;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public int sortingOrder;
		// Like Unity's default material, until the scene sets one.
		static readonly Material defaultMaterial = new Material();
		public Material[] sharedMaterials = new Material[] { defaultMaterial };
		// Set once the renderer has its own copies of the shared materials.
		[NonSerialized] bool ownMaterials;

		public Material[] materials {
			get {
				if (!ownMaterials) {
					ownMaterials = true;
					Material[] copies = new Material[sharedMaterials.Length];
					for (int i = 0; i < copies.Length; i++) {
						if (sharedMaterials[i] != null) copies[i] = new Material(sharedMaterials[i]);
					}
					sharedMaterials = copies;
				}
				return (Material[])sharedMaterials.Clone();
			}
		}

		public Material material {
			get {
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
		}

		public Bounds bounds {
			// Always an empty Bounds here, unlike Unity, where it is the renderer's world-space
			// bounding box.
			get { return new Bounds(); }
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component {
		public string text = string.Empty;
		public Color color = Color.white;
	}

	[Serializable]
	public class AnimationState {
		public string name;
		public float length = 1;

		public float normalizedSpeed {
			set { }
		}

		public float normalizedTime {
			set { }
		}
	}

	// Keeps the named states; nothing is animated.
	public class Animation : Behaviour {
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] {
			get {
				foreach (AnimationState s in states) {
					if (s.name == name) return s;
				}
				return null;
			}
		}

		public bool Play(string name) {
			AnimationState s = this[name];
			return s != null;
		}

		public void Stop() {
		}
	}

	public class Animator : Behaviour {
		public void Play(string stateName, int layer, float normalizedTime) {
		}
	}

	public class ParticleSystem : Component {
		public void Play(bool withChildren) {
		}

		public void Stop(bool withChildren) {
		}

		public void Clear(bool withChildren) {
		}
	}

	public class AudioSource : Behaviour {
		public void Play() {
		}

		public void Stop() {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1280 by 720 in this stub; Unity reports the size of the actual screen or
		/// window.
		/// </summary>
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	public static class QualitySettings {
		public static void SetQualityLevel(int index) {
		}
	}

	public static class Application {
		public static void OpenURL(string url) {
			// Only prints the URL; Unity opens it in the system's default handler, such as a
			// browser.
			Console.WriteLine("OpenURL " + url);
		}

		public static void ExternalEval(string script) {
			Console.WriteLine("ExternalEval " + script);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}
	}

	// Axes and buttons as the host sets them.
	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();

		public static void SetAxis(string name, float value) {
			axes[name] = value;
		}

		public static void SetButton(string name, bool down) {
			buttons[name] = down;
		}

		internal static void Clear() {
			axes.Clear();
			buttons.Clear();
		}

		public static float GetAxisRaw(string name) {
			float v;
			// An unset axis reads 0 here; Unity throws for an axis that is not in its input
			// settings.
			return axes.TryGetValue(name, out v) ? v : 0;
		}

		public static bool GetButton(string name) {
			bool b;
			return buttons.TryGetValue(name, out b) && b;
		}
	}
}
