// Stand-in for Unity (UnityEngine): Object, the base of scene things (name, "fake null" after Destroy, Destroy, Instantiate, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		// A component's name is its GameObject's name
		public string name {
			get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
			set { if (this is Component c && (object)c.go != null) c.go.name = value; else objectName = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		// Unity's "fake null": a destroyed object is false and equals null
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroyed at once: false/null from now on, out of the scene, children with it
		public static void Destroy(Object obj) {
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyTree();
			else if (obj is Transform) return;	// Unity refuses to destroy a Transform
			else if (obj is Component c) { c.go.components.Remove(c); c.destroyed = true; }
			else obj.destroyed = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Engine.scene)
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		// Clones the whole hierarchy of the original's GameObject; references inside it are pointed at the clone's parts
		static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject root = original as GameObject;
			if ((object)root == null && original is Component oc) root = oc.go;
			if ((object)root == null) { Object o = (Object)original.MemberwiseClone(); o.objectName += "(Clone)"; return o; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			CollectClones(root, map);
			foreach (object clone in map.Values) PointInside(clone, map);
			GameObject top = (GameObject)map[root];
			Transform t = top.transform;
			t.parentRef = null;
			t.localPosition = position ?? root.transform.position;
			t.localRotation = rotation ?? root.transform.rotation;
			top.name = root.name + "(Clone)";
			foreach (object clone in map.Values)
				if (clone is GameObject g) Engine.AddToScene(g);
			foreach (object clone in map.Values)
				if (clone is MonoBehaviour mb) Engine.Track(mb);
			return (Object)map[original];
		}

		static void CollectClones(GameObject go, Dictionary<object, object> map) {
			map[go] = go.MemberwiseClone();
			foreach (Component c in go.components) map[c] = c.MemberwiseClone();
			foreach (Transform child in go.transform.children) CollectClones(child.go, map);
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Fields holding references (direct, in arrays, in List<>); arrays and lists get copies of their own
		static void PointInside(object clone, Dictionary<object, object> map) {
			Type type = clone.GetType();
			if (!fieldCache.TryGetValue(type, out List<FieldInfo> fields)) {
				fields = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) fields.Add(f);
				fieldCache[type] = fields;
			}
			foreach (FieldInfo f in fields) {
				object v = f.GetValue(clone);
				if (v == null) continue;
				if (v is Array a) {
					Array copy = (Array)a.Clone();
					if (copy.Rank == 1)
						for (int i = 0; i < copy.Length; i++) {
							object e = copy.GetValue(i);
							if (e != null && map.TryGetValue(e, out object m)) copy.SetValue(m, i);
						}
					f.SetValue(clone, copy);
				} else if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
					IList copy = (IList)Activator.CreateInstance(v.GetType(), v);
					for (int i = 0; i < copy.Count; i++) {
						object e = copy[i];
						if (e != null && map.TryGetValue(e, out object m)) copy[i] = m;
					}
					f.SetValue(clone, copy);
				} else if (map.TryGetValue(v, out object mapped)) {
					f.SetValue(clone, mapped);
				}
			}
		}
	}
}
