// Stand-in for Unity (UnityEngine): Resources, with blank placeholders for the missing art.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// The game's Resources hold textures under "background/" and prefabs elsewhere.
		public static Object Load(string path) {
			return Load(path, path.StartsWith("background/") ? typeof(Texture) : typeof(GameObject));
		}

		// A blank asset of the asked type named after the path's last part; the same one for the same path, as Unity.
		public static Object Load(string path, Type systemTypeInstance) {
			if (systemTypeInstance == typeof(Object))
				return Load(path);
			string key = systemTypeInstance.FullName + ":" + path;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset != null)
				return asset;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (systemTypeInstance == typeof(GameObject)) {
				GameObject prefab = new GameObject(name);
				Engine.Prefab(prefab); // a template, out of the scene
				asset = prefab;
			} else {
				asset = (Object)Activator.CreateInstance(systemTypeInstance);
				asset.name = name;
			}
			loaded[key] = asset;
			return asset;
		}

		public static void UnloadUnusedAssets() { }
	}
}
