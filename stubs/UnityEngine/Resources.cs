// Stand-in for UnityEngine.Resources: assets the host registers, and text files under Resources/ next to the assembly.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		public static void Register(string path, Object asset) {
			assets[path] = asset;
		}

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object {
			return (T)Load(path, typeof(T));
		}

		// A missing asset gives null, as in Unity.
		public static Object Load(string path, Type type) {
			Object asset;
			if (assets.TryGetValue(path, out asset) && asset && type.IsInstanceOfType(asset)) return asset;
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return LoadText(path);
		}

		static TextAsset LoadText(string path) {
			TextAsset text;
			if (texts.TryGetValue(path, out text)) return text;
			string dir = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			// Any extension is read as text; Unity makes TextAssets only from its text file types.
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
				text = new TextAsset(File.ReadAllText(file));
				text.name = Path.GetFileName(path);
				texts[path] = text;
				return text;
			}
			return null;
		}
	}
}
