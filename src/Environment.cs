using UnityEngine;

// The environment of a level (time of day and weather): its ambient light and the white of foam and wakes.
public class Environment : MonoBehaviour
{
	public static Color whiteLevel;		// Colour of wakes, bow waves and bubbles at this time of day.
	public Color ambientcolor;
}
