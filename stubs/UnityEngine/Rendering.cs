// Stand-in for Unity (UnityEngine): cameras, materials, textures, meshes and renderers; they hold their state only.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float depth;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		internal Renderer owner; // the renderer this copy was made for (Renderer.material)

		public Material() { }

		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color c; colors.TryGetValue(name, out c); return c; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float f; floats.TryGetValue(name, out f); return f; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; offsets.TryGetValue(name, out v); return v; }
	}

	public class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		/// <summary>
		/// A plain field in this stub, so reading it gives the assigned mesh as is; Unity's mesh
		/// property makes and returns the filter's own copy on first access.
		/// </summary>
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;

		// This renderer's own copy of its material, made on first use, as Unity does.
		public Material material {
			get {
				if (sharedMaterial == null || sharedMaterial.owner != this) {
					// The copy keeps the source's name unchanged in this stub; Unity names a
					// renderer's own material instance with " (Instance)" appended.
					sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
					sharedMaterial.owner = this;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				if (value != null)
					value.owner = this;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	// A level of detail (only held by DamageSystem).
	public struct LOD
	{
	}
}
