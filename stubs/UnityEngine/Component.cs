// Stand-in for Unity (UnityEngine): Component, Behaviour and MonoBehaviour, the parts attached to a GameObject.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		// Old API
		public bool active { get { return go.active; } set { go.active = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		// Old shortcuts
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public AudioSource audio { get { return go.audio; } }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine at once up to its first yield, then from the player loop
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
	}
}
