// Stand-in for the EZ GUI library: SpriteRoot (colour, hidden) and PackedSprite (records the animation played).
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	public bool hidden;	// stand-in only: what Hide set

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
	}
}

public class PackedSprite : SpriteRoot
{
	public int curAnimIndex = -1;	// stand-in only: the animation last played, -1 before any

	public void PlayAnim(int index)
	{
		curAnimIndex = index;
	}
}
