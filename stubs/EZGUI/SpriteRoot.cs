// Stand-in for the EZ GUI library: SpriteRoot (holds its colour) and PackedSprite; nothing is drawn or animated.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;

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
	}
}

public class PackedSprite : SpriteRoot
{
	public void PlayAnim(int index)
	{
	}
}
