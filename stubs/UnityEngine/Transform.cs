// Stand-in for Unity (UnityEngine): Transform, the hierarchy and placement of a GameObject (left-handed, y up, degrees).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform parentRef;
		internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		// Setting the parent keeps the world placement
		public Transform parent {
			get { return parentRef; }
			set {
				if ((object)value == (object)parentRef) return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if ((object)parentRef != null) parentRef.children.Remove(this);
				parentRef = value;
				if ((object)value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				localScale = (object)value == null ? scale : Divide(scale, value.lossyScale);
			}
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws a
		/// UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position {
			get { return (object)parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
			set { localPosition = (object)parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return (object)parentRef == null ? localRotation : parentRef.rotation * localRotation; }
			set { localRotation = (object)parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return (object)parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); }
		}

		/// <summary>
		/// These three are read-only in this stub; in Unity, forward, right and up can also be set,
		/// which turns the transform.
		/// </summary>
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return (object)parentRef == null ? v : parentRef.TransformPoint(v);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 v = (object)parentRef == null ? p : parentRef.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) {
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}

		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }

		// Points forward at the target, keeping up towards world y
		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
