/*
 * Names the four corners of a rectangle, top corners first.
 */
using UnityEngine;

namespace mset
{
    public enum Corner { TopLeft, TopRight, BottomLeft, BottomRight }
}
