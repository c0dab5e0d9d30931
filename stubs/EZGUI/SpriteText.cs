// Stand-in for the EZ GUI library: SpriteText, a text on screen (holds its string; its colour is not drawn).
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void SetColor(Color c)
	{
	}
}
