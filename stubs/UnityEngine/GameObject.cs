// Stand-in for Unity (UnityEngine): GameObject, a named, tagged, layered holder of components with exactly one Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		bool selfActive = true;
		Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.go = this;
			components.Add(ownTransform);
			Engine.AddToScene(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy {
			get { return selfActive && ((object)ownTransform.parentRef == null || ownTransform.parentRef.go.activeInHierarchy); }
		}

		// Old API
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		/// <summary>
		/// Calls no OnEnable or OnDisable, unlike Unity, which calls them on activation changes.
		/// </summary>
		public void SetActive(bool value) {
			if (selfActive == value) return;
			selfActive = value;
			if (!value) Coroutine.StopAll(ownTransform);
		}

		/// <summary>
		/// An undefined tag gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) {
			foreach (GameObject go in Engine.scene)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components)
				if (c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t) found.Add(t);
			return found.ToArray();
		}

		// This object and its descendants, active ones only unless asked
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> found = new List<T>();
			AddInChildren(found, includeInactive);
			return found.ToArray();
		}

		void AddInChildren<T>(List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in ownTransform.children) child.go.AddInChildren(found, includeInactive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// Runs no Awake or OnEnable, unlike Unity, which calls them inside AddComponent.
		/// </summary>
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb) Engine.Track(mb);
			return c;
		}

		// Calls the method of that name (public or private, no parameter or one) on every MonoBehaviour here
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Engine.Send(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		// Old shortcuts
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>
		/// Takes effect at once, unlike Unity's Destroy, which waits until the end of the frame.
		/// </summary>
		internal void DestroyTree() {
			Transform p = ownTransform.parentRef;
			if ((object)p != null) p.children.Remove(ownTransform);
			ownTransform.parentRef = null;
			MarkDestroyed();
		}

		void MarkDestroyed() {
			destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			Engine.RemoveFromScene(this);
			foreach (Transform child in ownTransform.children) child.go.MarkDestroyed();
		}
	}
}
