using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

// Builds what the Unity scene held: one GameObject per manager, named after its class, the inspector values from
// data/*.json (data/<Object>.json holds the fields of that object's components), the references the inspector joined,
// and a blank placeholder, named after its field, for every other object the scene held.
public class Scene
{
	// The managers, in the order their objects are made; Database also holds DynamicCampaignData
	static readonly Type[][] managers = {
		new[] { typeof(UIFunctions) }, new[] { typeof(GameDataManager) }, new[] { typeof(Database), typeof(DynamicCampaignData) },
		new[] { typeof(DynamicCampaign) }, new[] { typeof(MissionManager) }, new[] { typeof(CombatAI) },
		new[] { typeof(LevelLoadManager) }, new[] { typeof(AircraftManager) }, new[] { typeof(UIPanelManager) },
		new[] { typeof(ObjectPoolManager) }, new[] { typeof(ManualCameraZoom) }, new[] { typeof(TacticalMap) },
		new[] { typeof(DynamicCampaignShipInfo) }, new[] { typeof(SortArray) }, new[] { typeof(Environment) },
	};
	/// <summary>
	/// Snapshot of the game's statics, taken on the first Build; every later build restores from
	/// it.
	/// </summary>
	static Dictionary<FieldInfo, object> statics;

	public readonly Dictionary<Type, Component> manager = new Dictionary<Type, Component>();
	readonly Queue<Component> toWire = new Queue<Component>();
	readonly List<Action> references = new List<Action>();
	readonly List<GameObject> prefabs = new List<GameObject>();

	public T Get<T>() where T : Component { return (T)manager[typeof(T)]; }

	// The object of that name, one at the top of the scene first (managers, vessels named after their ship), else any
	public static GameObject Find(string name) {
		// A later top-level match replaces an earlier one, so among several the last in
		// Engine.Objects wins; null when none matches.
		GameObject found = null;
		foreach (GameObject go in Engine.Objects)
			if (go.name == name && (found == null || go.transform.parent == null)) found = go;
		return found;
	}

	public static Scene Build(string dataDir) {
		// Reset before any object is made, so the managers never see a previous build's state.
		Engine.Reset();
		ResetStatics();
		Scene scene = new Scene();
		foreach (Type[] types in managers) {
			GameObject go = new GameObject(types[0].Name);
			foreach (Type t in types) scene.manager[t] = go.AddComponent(t);
		}
		scene.Get<UIFunctions>().gameObject.tag = "UIFunctionsObject";
		// Sorted so files load in the same order each run; GetFiles promises no order.
		foreach (string file in Directory.GetFiles(dataDir, "*.json").OrderBy(f => f)) {
			GameObject go = Find(Path.GetFileNameWithoutExtension(file)) ?? new GameObject(Path.GetFileNameWithoutExtension(file));
			// Safe to dispose here: deferred joins keep only a name and a type, never a
			// JsonElement.
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				scene.Fill(go, doc.RootElement, go);
		}
		// Joins run before Wire, so a joined field is not given a blank.
		foreach (Action join in scene.references) join();
		// Wire can queue more components, so this drains until empty.
		foreach (Component c in scene.manager.Values) scene.toWire.Enqueue(c);
		while (scene.toWire.Count > 0) scene.Wire(scene.toWire.Dequeue());
		foreach (GameObject go in scene.prefabs) Engine.Prefab(go);	// once its children are filled and joined: only clones are live
		return scene;
	}

	// The game's static fields go back to their first values, so that each scene starts as a new program would
	static void ResetStatics() {
		// Open generic types are skipped because their statics can't be read; constants and
		// readonly fields are left alone.
		IEnumerable<FieldInfo> fields = typeof(UIFunctions).Assembly.GetTypes()
			.Where(t => t.Namespace == null && !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (statics == null) {
			statics = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo f in fields) statics[f] = Copy(f.GetValue(null));
		}
		foreach (KeyValuePair<FieldInfo, object> kv in statics) kv.Key.SetValue(null, Copy(kv.Value));
	}

	/// <summary>
	/// Arrays are copied one level deep; any other object is shared with the snapshot.
	/// </summary>
	static object Copy(object value) { return value is Array a ? a.Clone() : value; }

	// Sets the fields of the object's components (or of the plain object itself) from a JSON object
	void Fill(object target, JsonElement json, GameObject root) {
		GameObject go = target as GameObject;
		foreach (JsonProperty p in json.EnumerateObject()) {
			if (go != null && Special(go, p, root)) continue;
			bool done = false;
			IEnumerable<object> owners = go != null ? go.GetComponents<Component>().Cast<object>() : new[] { target };
			foreach (object owner in owners) {
				FieldInfo f = owner.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (f == null) continue;
				GameObject parent = owner is Component oc ? oc.gameObject : go;
				f.SetValue(owner, Value(f.FieldType, p.Value, p.Name, f.GetValue(owner), root, parent, v => f.SetValue(owner, v)));
				done = true;
				break;
			}
			if (!done) throw new InvalidDataException("No field " + p.Name + " on " + (go != null ? go.name : target.ToString()));
		}
	}

	// Keys that describe the object itself rather than a field: name, active, tag, layer, position, components, children, prefab
	bool Special(GameObject go, JsonProperty p, GameObject root) {
		switch (p.Name) {
		case "name": go.name = p.Value.GetString(); return true;
		case "active": go.SetActive(p.Value.GetBoolean()); return true;
		case "tag": go.tag = p.Value.GetString(); return true;
		case "layer": go.layer = p.Value.GetInt32(); return true;
		case "localPosition": go.transform.localPosition = (Vector3)Value(typeof(Vector3), p.Value, null, null, root, null, null); return true;
		case "localEulerAngles": go.transform.localEulerAngles = (Vector3)Value(typeof(Vector3), p.Value, null, null, root, null, null); return true;
		case "components":
			foreach (JsonProperty c in p.Value.EnumerateObject()) {
				Type t = TypeNamed(c.Name);
				// An existing component, such as a manager's, is filled rather than duplicated.
				Component comp = go.GetComponent(t) ?? go.AddComponent(t);
				toWire.Enqueue(comp);
				Fill(comp, c.Value, root);
			}
			return true;
		case "children":
			foreach (JsonElement c in p.Value.EnumerateArray()) {
				if (c.ValueKind == JsonValueKind.String) { Find(c.GetString()).transform.parent = go.transform; continue; }	// an object of the scene, by name, moved here
				// Parented before Fill so names inside it resolve through root; its "name" key
				// renames it.
				GameObject child = new GameObject("child");
				child.transform.parent = go.transform;
				child.transform.localPosition = Vector3.zero;
				Fill(child, c, root);
			}
			return true;
		case "prefab":
			if (p.Value.GetBoolean()) {
				go.transform.parent = null;
				prefabs.Add(go);
			}
			return true;
		}
		return false;
	}

	static Type TypeNamed(string name) {
		return typeof(UIFunctions).Assembly.GetTypes().First(t => t.Name == name && (t.Namespace == null || t.Namespace == "UnityEngine"));
	}

	// The value of a field from JSON; a new object is made a child of the object that holds the field (parent);
	// a reference by name is joined once all the data is loaded, through set
	object Value(Type type, JsonElement json, string name, object current, GameObject root, GameObject parent, Action<object> set) {
		if (type == typeof(int)) return json.GetInt32();
		if (type == typeof(float)) return json.GetSingle();
		if (type == typeof(bool)) return json.GetBoolean();
		if (type == typeof(string)) return json.GetString();
		if (type.IsEnum) return Enum.Parse(type, json.GetString());
		if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Color32)) {
			float[] v = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
			if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (type == typeof(Vector4)) return new Vector4(v[0], v[1], v[2], v[3]);
			// Three numbers give alpha 1; Color32 data is in 0..1 as well.
			Color c = new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
			return type == typeof(Color) ? (object)c : (Color32)c;
		}
		if (type.IsArray) {
			Type e = type.GetElementType();
			Array cur = current as Array;
			JsonElement[] items = json.EnumerateArray().ToArray();
			Array a = Array.CreateInstance(e, items.Length);
			for (int i = 0; i < items.Length; i++)
			{
				// Copied because the setter may run after the loop, when i has moved on.
				int n = i;
				a.SetValue(Value(e, items[i], name + "[" + i + "]", cur != null && i < cur.Length ? cur.GetValue(i) : null, root, parent, v => a.SetValue(v, n)), i);
			}
			return a;
		}
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
			if (json.ValueKind == JsonValueKind.String) {
				string target = json.GetString();
				// Null until every file is loaded; then the root's hierarchy is searched before
				// the scene.
				references.Add(() => set(Reference(type, target, root)));
				return null;
			}
			if (json.ValueKind == JsonValueKind.Null) return null;
			// An object already in the field is refilled; only an empty field gets a new child
			// named after it.
			GameObject go = current is Component cc ? cc.gameObject : current as GameObject;
			bool made = go == null;
			if (made) go = Child(name, parent);
			Placeholder(go, type);	// the component first, so that the data can fill its fields
			Fill(go, json, made || go.transform.parent == null ? go : root);	// names inside a new object (a prefab) are looked up in it first
			// Called again to return the component; Add finds the one made above.
			return Placeholder(go, type);
		}
		// a plain serialisable class: fill its fields
		object plain = current ?? Activator.CreateInstance(type);
		Fill(plain, json, root);
		return plain;
	}

	// A reference by name: the manager of that type, an object of the hierarchy being built, or of the scene
	object Reference(Type type, string name, GameObject root) {
		GameObject go = null;
		if (root != null)
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				if (t.name == name) { go = t.gameObject; break; }
		go = go ?? Find(name);
		if (go == null) throw new InvalidDataException("No object " + name);
		return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
	}

	// The component of that type on the object, added if missing (a Transform is the object's own)
	Component Add(GameObject go, Type type) {
		Component c = go.GetComponent(type);
		if (c != null) return c;
		c = go.AddComponent(type);
		toWire.Enqueue(c);
		return c;
	}

	object Placeholder(GameObject go, Type type) {
		if (type == typeof(GameObject)) return go;
		return type == typeof(Transform) ? go.transform : Add(go, type);
	}

	// Joins the references the inspector joined: a field of a manager's type points at the manager; any other empty
	// object field gets a blank placeholder named after it; an empty array of objects gets none (the data sizes it)
	void Wire(Component c) {
		for (Type t = c.GetType(); t != null && t.Namespace == null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				if (manager.ContainsKey(f.FieldType)) {
					// Unity's bool test, so a destroyed reference is replaced too.
					if (f.GetValue(c) == null || !(bool)(Component)f.GetValue(c)) f.SetValue(c, manager[f.FieldType]);
				}
				else if (IsObject(f.FieldType)) {
					if (f.GetValue(c) == null) f.SetValue(c, Blank(f.Name, f.FieldType, c.gameObject));
				}
				else if (f.FieldType.IsArray && IsObject(f.FieldType.GetElementType())) {
					Array a = (Array)f.GetValue(c);
					// Elements are blanked only where data sized the array.
					if (a == null) f.SetValue(c, a = Array.CreateInstance(f.FieldType.GetElementType(), 0));
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Blank(f.Name + "[" + i + "]", f.FieldType.GetElementType(), c.gameObject), i);
				}
			}
	}

	// A new object under its parent, as the scene's UI objects stand under the object that uses them
	static GameObject Child(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	object Blank(string name, Type type, GameObject parent) {
		if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return Placeholder(Child(name, parent), type);
		UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(type);
		o.name = name;
		return o;
	}

	// What the scene held as blank objects: Unity's objects and EZ GUI's controls; the game's own components come from data
	static readonly Type[] ezgui = { typeof(SpriteText), typeof(SpriteRoot), typeof(UIPanel), typeof(UIPanelManager), typeof(UIScrollList), typeof(UIListItemContainer) };

	static bool IsObject(Type t) {
		if (t == typeof(GameObject)) return true;
		if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract) return false;
		return t.Namespace == "UnityEngine" || ezgui.Any(u => u.IsAssignableFrom(t));
	}
}
