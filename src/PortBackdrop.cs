using UnityEngine;

// The harbour scene behind the port screens: its water and cloud layers.
public class PortBackdrop : MonoBehaviour
{
	public Material waterLayerMaterial;
	public Material cloudLayerMaterial;
}
