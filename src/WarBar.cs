/*
 * Holds inspector-assigned arrays of packed sprites and colors, with no behavior.
 */
using UnityEngine;

public class WarBar : MonoBehaviour
{
    public PackedSprite[] bars;
    public Color[] colors;
}
