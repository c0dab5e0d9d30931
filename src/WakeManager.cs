/*
 * Holds inspector-set settings for a wake effect: sizes, growth, fade and movement rates, alpha
 * and color. The only behavior is logging a fixed message once when Unity calls Start.
 */
using UnityEngine;

public class WakeManager : MonoBehaviour
{

    public PackedSprite sprite;
    public MeshRenderer spriterenderer;

    public float startwidth;
    public float startheight;

    public float growthrate;
    public float faderate;
    public float movementrate;

    public float startingalpha;
    public float startmodifier;

    private float firstvalue;
    private float secondvalue;

    public float timer;
    private float countdown;

    public float rgb;
    private bool up;
    public Color currentcolor;

    public bool fadeout;

    private Vector3 startlocation;

    void Start()
    {
        Debug.Log("WAKEMANAGER");
    }
}
