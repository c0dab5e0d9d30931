// Stand-in for Unity (UnityEngine): Quaternion. Left-handed, Euler angles in degrees applied Z, then X, then Y.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// q = qY * qX * qZ: roll about z first, then pitch about x, then yaw about y
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// Each angle in 0..360
		public Vector3 eulerAngles {
			get {
				double X = x, Y = y, Z = z, W = w;
				// rotation matrix entries mRC (row, column) of Ry * Rx * Rz
				double m00 = 1 - 2 * (Y * Y + Z * Z), m01 = 2 * (X * Y - W * Z), m10 = 2 * (X * Y + W * Z), m11 = 1 - 2 * (X * X + Z * Z);
				double m12 = 2 * (Y * Z - W * X), m20 = 2 * (X * Z - W * Y), m21 = 2 * (Y * Z + W * X);
				double cx = Math.Sqrt(m10 * m10 + m11 * m11);
				double ax = Math.Atan2(-m12, cx);
				double az = cx > 1e-6 ? Math.Atan2(m10, m11) : 0;	// looking straight up or down: no roll, all the turn in y
				// y - z (pitched down) or y + z (pitched up) read where it is well defined, also near +-90
				double ay = -m12 >= 0 ? Math.Atan2(m01 - m20, m00 + m21) + az : Math.Atan2(-m01 - m20, m00 - m21) - az;
				return new Vector3(Deg360(ax), Deg360(ay), Deg360(az));
			}
			set { this = Euler(value); }
		}

		static float Deg360(double rad) {
			double d = rad * 180.0 / Math.PI % 360.0;
			if (d < 0) d += 360.0;
			float f = (float)d;
			return f >= 360f ? 0f : f + 0f;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			double h = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		static Quaternion Normalize(Quaternion q) {
			float m = (float)Math.Sqrt(Dot(q, q));
			return m < 1e-12f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		// t is clamped to 0..1
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float d = Dot(a, b);
			if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			float wa, wb;
			if (d > 0.9995f) { wa = 1 - t; wb = t; }
			else {
				double th = Math.Acos(d), s = Math.Sin(th);
				wa = (float)(Math.Sin((1 - t) * th) / s);
				wb = (float)(Math.Sin(t * th) / s);
			}
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		// The rotation that turns direction from into direction to
		public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
			Vector3 a = from.normalized, b = to.normalized;
			float d = Vector3.Dot(a, b);
			if (d > 0.999999f) return identity;
			if (d < -0.999999f) {
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d));
		}

		// z axis along forward, y axis as near to upwards as it can be
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 0.5f) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-10f) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			// rotation matrix with columns r, u, f
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22, s;
			if (tr > 0) {
				s = (float)Math.Sqrt(tr + 1) * 2;
				return Normalize(new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4));
			}
			if (m00 > m11 && m00 > m22) {
				s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
				return Normalize(new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s));
			}
			if (m11 > m22) {
				s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
				return Normalize(new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s));
			}
			s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
			return Normalize(new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s));
		}

		// a * b applies b first, then a
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public override bool Equals(object o) { return o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w); }
		public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
