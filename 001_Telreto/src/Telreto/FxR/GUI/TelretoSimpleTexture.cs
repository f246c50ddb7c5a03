/*
 * Draws one texture as a unit quad whose pivot follows a nine-way anchor, using a mesh and
 * material it creates itself. Build fills four vertex positions and colors, then sets the uv
 * coordinates and two triangles, and assigns the material. The anchor and color setters rewrite
 * only their own vertex data, and fall back to a full Build when the mesh data is missing. The
 * generated mesh and material are marked DontSave, so they are not written into the scene.
 * ExecuteInEditMode lets all of this run in the editor as well.
 */
using UnityEngine;
using EasyMotion2D;

namespace Telreto.FxR.GUI
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class TelretoSimpleTexture : MonoBehaviour
	{
		public enum Anchor
		{
			LowerLeft,
			LowerCenter,
			LowerRight,
			MiddleLeft,
			MiddleCenter,
			MiddleRight,
			UpperLeft,
			UpperCenter,
			UpperRight
		}

		[HideInInspector, SerializeField] Material _dynamicMat;
		[HideInInspector, SerializeField] Texture _texture;
		Mesh _mesh;
		Vector3[] _meshVertices;
		Color32[] _meshColors;
		[HideInInspector, SerializeField] Color _color = Color.white;
		[HideInInspector, SerializeField] Anchor _anchor = Anchor.MiddleCenter;

		void Awake()
		{
			Build();
		}

		public void Build()
		{
			/// Create mesh
			if (_mesh == null) {
				_mesh = new Mesh();
				_mesh.hideFlags = HideFlags.DontSave;
				GetComponent<MeshFilter>().mesh = _mesh;
			}
			/// Set new values
			_meshVertices = new Vector3[4];
			_meshColors = new Color32[4];
			SetPositions(_meshVertices);
			SetColor(_meshColors);
			/// Clear old data
			_mesh.Clear();
			/// Set new data
			_mesh.vertices = _meshVertices;
			_mesh.colors32 = _meshColors;
			_mesh.normals = new Vector3[0];
			_mesh.tangents = new Vector4[0];
			// The uv order matches the vertex order (top-left, top-right, bottom-left,
			// bottom-right), so the texture appears upright.
			_mesh.uv = new Vector2[] { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f) };
			// Triangles 0-1-2 and 1-3-2 together cover the quad. Their winding decides which side
			// faces the camera.
			_mesh.triangles = new int[] { 0, 1, 2, 1, 3, 2 };
			UpdateMaterial();
		}

		void UpdateVertex()
		{
			// The mesh and its arrays are not serialized, so they can be null before Awake; a full
			// Build then recreates them.
			if (_mesh == null || _meshVertices == null) {
				Build();
			} else {
				SetPositions(_meshVertices);
				_mesh.vertices = _meshVertices;
			}
		}

		void UpdateColor()
		{
			if (_mesh == null || _meshColors == null) {
				Build();
			} else {
				SetColor(_meshColors);
				_mesh.colors32 = _meshColors;
			}
		}

		void UpdateMaterial()
		{
			// Assigns only when the renderer holds a different material, so repeated Builds leave
			// it unchanged.
			if (renderer.sharedMaterial != material) {
				renderer.material = material;
			}
		}

		void SetPositions(Vector3[] positions)
		{
			// Worked example for UpperLeft: y shifts by -0.5 and x by +0.5. That gives (0,0),
			// (1,0), (0,-1), (1,-1), which puts the pivot at the top-left corner.
			if (positions.Length == 4) {
				positions[0] = new Vector3(-0.5f, 0.5f, 0f);
				positions[1] = new Vector3(0.5f, 0.5f, 0f);
				positions[2] = new Vector3(-0.5f, -0.5f, 0f);
				positions[3] = new Vector3(0.5f, -0.5f, 0f);
				if (anchor == Anchor.UpperLeft || anchor == Anchor.UpperCenter || anchor == Anchor.UpperRight) {
					for (int i = 0; i < 4; ++i) {
						positions[i].y -= 0.5f;
					}
				} else if (anchor == Anchor.LowerLeft || anchor == Anchor.LowerCenter || anchor == Anchor.LowerRight) {
					for (int i = 0; i < 4; ++i) {
						positions[i].y += 0.5f;
					}
				}
				if (anchor == Anchor.LowerLeft || anchor == Anchor.MiddleLeft || anchor == Anchor.UpperLeft) {
					for (int i = 0; i < 4; ++i) {
						positions[i].x += 0.5f;
					}
				} else if (anchor == Anchor.LowerRight || anchor == Anchor.MiddleRight || anchor == Anchor.UpperRight) {
					for (int i = 0; i < 4; ++i) {
						positions[i].x -= 0.5f;
					}
				}
			} else {
				// For any other array length, all vertices collapse to the origin and nothing is
				// drawn.
				Debug.LogWarning("Not support multi rect mesh on current version");
				for (int i = 0; i < positions.Length; ++i) {
					positions[i] = Vector3.zero;
				}
			}
		}

		void SetColor(Color32[] colors)
		{
			if (colors.Length == 4) {
				colors[0] = _color;
				colors[1] = _color;
				colors[2] = _color;
				colors[3] = _color;
			} else {
				Debug.LogWarning("Not support multi rect mesh on current version");
				for (int i = 0; i < colors.Length; ++i) {
					colors[i] = Color.clear;
				}
			}
		}

		void CreateDymanicMaterial()
		{
			// The material is created once; later calls reuse it.
			if (_dynamicMat != null) {
				return;
			}
			// This shader blends in vertex colors, which is how _color tints the texture without
			// copying the material.
			Shader specifiedShader = Shader.Find("tk2d/BlendVertexColor");
			_dynamicMat = new Material(specifiedShader);
			_dynamicMat.hideFlags = HideFlags.DontSave;
			_dynamicMat.mainTexture = mainTexture;
		}

		protected void OnDestroy()
		{
			if (_mesh) {
				// A DontSave mesh is not released together with the scene, so it is destroyed
				// explicitly here.
				Destroy(_mesh);
			}
		}

		public Texture mainTexture
		{
			get { return _texture; }
			set {
				if (_texture != value) {
					_texture = value;
				}
				// The texture is written to the material even when it is unchanged, which keeps
				// the material in step with _texture.
				material.mainTexture = _texture;
			}
		}

		public Material material
		{
			get
			{
				if (_dynamicMat == null) {
					CreateDymanicMaterial();
				}
				return _dynamicMat;
			}
		}

		public Shader shader
		{
			get { return material.shader; }
			set {
				if (material.shader != value) {
					material.shader = value;
				}
			}
		}

		public Anchor anchor
		{
			get { return _anchor; }
			set {
				if (_anchor != value) {
					_anchor = value;
					// Only the vertex positions are recomputed. Writing _anchor directly would
					// leave the mesh stale.
					UpdateVertex();
				}
			}
		}

		public Color color
		{
			get { return _color; }
			set {
				if (_color != value) {
					_color = value;
					// Only the vertex colors are rewritten, and the shared material is left
					// untouched.
					UpdateColor();
				}
			}
		}

	}
}
