// Stand-in for Unity (UnityEngine): Rect, a camera's viewport (nothing is drawn: it keeps no values).
namespace UnityEngine
{
	public struct Rect
	{
		public Rect(float x, float y, float width, float height) { }
	}
}
