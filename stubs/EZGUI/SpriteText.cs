// Stand-in for the EZ GUI library: SpriteText, a text on screen (holds its string and colour).
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}
