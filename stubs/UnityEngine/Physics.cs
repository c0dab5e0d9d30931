// Stand-in for Unity (UnityEngine): a small rigid-body physics with box and sphere colliders, triggers and ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		Vector3 angularVelocity; // world space, radians per second
		const float angularDrag = 0.05f; // a body of unit mass, no linear drag
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 centerOfMass; // relative to the transform's position and rotation

		Vector3 force, torque; // gathered until the next physics step

		internal Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddRelativeForce(Vector3 force) { this.force += transform.rotation * force; }

		// A force at a world point also turns the body about its centre of mass.
		public void AddForceAtPosition(Vector3 force, Vector3 position) {
			this.force += force;
			torque += Vector3.Cross(position - worldCenterOfMass, force);
		}

		// One step: forces, gravity and drag into the velocities, the velocities into the transform.
		// extents: half size of the body's colliders, for a rough (uniform) moment of inertia.
		internal void Step(float dt, Vector3 extents) {
			if (isKinematic) {
				force = torque = Vector3.zero;
				return;
			}
			Vector3 acceleration = force;
			if (useGravity)
				acceleration += Physics.gravity;
			velocity = velocity + acceleration * dt;
			float inertia = 2 * Mathf.Max(extents.sqrMagnitude, 1e-4f) / 9;
			angularVelocity = (angularVelocity + torque / inertia * dt) * Mathf.Max(0, 1 - angularDrag * dt);
			if (angularVelocity.magnitude > 7)
				angularVelocity = angularVelocity.normalized * 7;
			force = torque = Vector3.zero;

			Transform t = transform;
			Vector3 com = worldCenterOfMass;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle == 0) {
				t.position = t.position + velocity * dt;
				return;
			}
			Quaternion turn = Quaternion.AngleAxis(angle, angularVelocity);
			Quaternion r = turn * t.rotation;
			float n = Mathf.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			t.rotation = new Quaternion(r.x / n, r.y / n, r.z / n, r.w / n);
			t.position = com + velocity * dt + turn * (t.position - com);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}
	}

	// Centred on its transform.
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

		// The hit body's transform, else the collider's, as Unity.
		public Transform transform {
			get {
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : collider == null ? null : collider.transform;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		// A collider in world space: an oriented box (centre, unit axes, half sizes) or a sphere, and the box around it.
		internal class Shape
		{
			public Collider collider;
			public Rigidbody body;
			public Vector3 center, half, min, max;
			public Vector3[] axes;
			public float radius = -1; // a sphere when >= 0

			public Shape(Collider c, Rigidbody body) {
				collider = c;
				this.body = body;
				Transform t = c.transform;
				Vector3 scale = t.lossyScale;
				Vector3 extents;
				if (c is SphereCollider sphere) {
					center = t.position;
					radius = Mathf.Abs(sphere.radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
					extents = new Vector3(radius, radius, radius);
				} else {
					BoxCollider box = c as BoxCollider;
					Vector3 size = box == null ? Vector3.zero : box.size;
					center = t.position;
					axes = new Vector3[] { t.right, t.up, t.forward };
					half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
					extents = Vector3.zero;
					for (int i = 0; i < 3; i++)
						extents += new Vector3(Mathf.Abs(axes[i].x), Mathf.Abs(axes[i].y), Mathf.Abs(axes[i].z)) * half[i];
				}
				min = center - extents;
				max = center + extents;
			}

			public bool Overlaps(Shape o) {
				if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y || min.z > o.max.z || o.min.z > max.z)
					return false;
				if (radius >= 0 && o.radius >= 0)
					return (center - o.center).magnitude <= radius + o.radius;
				if (radius >= 0)
					return o.Distance(center) <= radius;
				if (o.radius >= 0)
					return Distance(o.center) <= o.radius;
				// Two boxes: separating axis test (the box axes and their cross products).
				Vector3 d = o.center - center;
				for (int i = 0; i < 15; i++) {
					Vector3 l = i < 3 ? axes[i] : i < 6 ? o.axes[i - 3] : Vector3.Cross(axes[(i - 6) / 3], o.axes[(i - 6) % 3]);
					if (l.sqrMagnitude < 1e-8f)
						continue;
					if (Mathf.Abs(Vector3.Dot(d, l)) > Projection(l) + o.Projection(l))
						return false;
				}
				return true;
			}

			float Projection(Vector3 l) {
				return Mathf.Abs(Vector3.Dot(axes[0], l)) * half.x + Mathf.Abs(Vector3.Dot(axes[1], l)) * half.y + Mathf.Abs(Vector3.Dot(axes[2], l)) * half.z;
			}

			// Distance from a point to this box (0 inside).
			float Distance(Vector3 p) {
				float sum = 0;
				for (int i = 0; i < 3; i++) {
					float excess = Mathf.Abs(Vector3.Dot(p - center, axes[i])) - half[i];
					if (excess > 0)
						sum += excess * excess;
				}
				return Mathf.Sqrt(sum);
			}

			// Distance along a unit direction to where the ray enters this shape; no hit from inside.
			public bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
				distance = 0;
				normal = Vector3.zero;
				if (radius >= 0) {
					Vector3 oc = origin - center;
					float b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - radius * radius, disc = b * b - c;
					if (c < 0 || disc < 0 || -b - Mathf.Sqrt(disc) < 0)
						return false;
					distance = -b - Mathf.Sqrt(disc);
					normal = (origin + dir * distance - center).normalized;
					return true;
				}
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float o = Vector3.Dot(origin - center, axes[i]), v = Vector3.Dot(dir, axes[i]);
					if (Mathf.Abs(v) < 1e-9f) {
						if (Mathf.Abs(o) > half[i])
							return false;
						continue;
					}
					float t1 = (-half[i] - o) / v, t2 = (half[i] - o) / v;
					if (Mathf.Min(t1, t2) > near) {
						near = Mathf.Min(t1, t2);
						normal = v > 0 ? -axes[i] : axes[i];
					}
					far = Mathf.Min(far, Mathf.Max(t1, t2));
				}
				if (near < 0 || near > far)
					return false;
				distance = near;
				return true;
			}
		}

		// Enabled colliders on active objects, with the layers in the mask.
		static List<Shape> Shapes(int layerMask) {
			List<Shape> shapes = new List<Shape>();
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled)
							shapes.Add(new Shape(c, c.attachedRigidbody));
			return shapes;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1) {
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Shape s in Shapes(layerMask)) {
				float distance;
				Vector3 normal;
				if (s.Raycast(origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance)) {
					found = true;
					hitInfo.point = origin + dir * distance;
					hitInfo.normal = normal;
					hitInfo.distance = distance;
					hitInfo.collider = s.collider;
				}
			}
			return found;
		}

		class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) a, (Collider, Collider) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
			public int GetHashCode((Collider, Collider) p) { return HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1), System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2)); }
		}

		// Pairs (both orders) that overlapped at the end of the last step.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

		// One fixed step, called by the engine loop after FixedUpdate: moves the bodies, then sends OnTriggerEnter
		// for each pair of colliders of different bodies, one a trigger, that begin to overlap.
		public static void Simulate(float dt) {
			List<Shape> shapes = Shapes(-1);
			Dictionary<Rigidbody, Vector3[]> spans = new Dictionary<Rigidbody, Vector3[]>(); // each body's colliders: min, max
			foreach (Shape s in shapes)
				if (s.body != null) {
					Vector3[] span;
					if (!spans.TryGetValue(s.body, out span))
						spans[s.body] = new Vector3[] { s.min, s.max };
					else
						for (int i = 0; i < 3; i++) {
							span[0][i] = Mathf.Min(span[0][i], s.min[i]);
							span[1][i] = Mathf.Max(span[1][i], s.max[i]);
						}
				}
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
					bodies.AddRange(go.GetComponents<Rigidbody>());
			foreach (Rigidbody rb in bodies) {
				Vector3[] span;
				rb.Step(dt, spans.TryGetValue(rb, out span) ? (span[1] - span[0]) * 0.5f : new Vector3(0.5f, 0.5f, 0.5f));
			}

			shapes = Shapes(-1);
			shapes.Sort((a, b) => a.min.x.CompareTo(b.min.x)); // sweep along x
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
			List<Shape[]> entering = new List<Shape[]>();
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= shapes[i].max.x; j++) {
					Shape a = shapes[i], b = shapes[j];
					if ((!a.collider.isTrigger && !b.collider.isTrigger) || (a.body == null && b.body == null) || ReferenceEquals(a.body, b.body) || !a.Overlaps(b))
						continue;
					now.Add((a.collider, b.collider));
					now.Add((b.collider, a.collider));
					if (!touching.Contains((a.collider, b.collider)))
						entering.Add(new Shape[] { a, b });
				}
			touching = now;
			foreach (Shape[] pair in entering) {
				SendTrigger(pair[0], pair[1].collider);
				SendTrigger(pair[1], pair[0].collider);
			}
		}

		// To the collider's object, and to its body's object when that is another, as Unity.
		static void SendTrigger(Shape s, Collider other) {
			Call(s.collider.gameObject, other);
			if (s.body != null && s.body.gameObject != s.collider.gameObject)
				Call(s.body.gameObject, other);
		}

		// Errors are logged and the step goes on, as in Unity.
		static void Call(GameObject go, Collider other) {
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				try {
					Engine.Send(mb, "OnTriggerEnter", other);
				} catch (Exception e) {
					Engine.Report(e, mb.GetType().Name + ".OnTriggerEnter");
				}
		}
	}
}
