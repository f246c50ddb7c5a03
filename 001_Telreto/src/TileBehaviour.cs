/*
 * A scrolling ground tile. Each move step shifts it left by TileController's speed, and it owns
 * one TileVisual child whose sprites, deco and mesh it sets. SetVisualization swaps that child in,
 * registers the tile with TileController and picks the mesh from the chasm, left and right flags.
 * Die flags the tile as dying and asks TileController to remove it.
 */
using UnityEngine;

public class TileBehaviour : MonoBehaviour {

	[SerializeField]
	int groundIndex;
	int decoIndex;

	bool isDying;

	[SerializeField]
	bool isChasm;

	[SerializeField]
	bool isLeft;
	[SerializeField]
	bool isRight;

	[SerializeField]
	Mesh leftMesh;
	[SerializeField]
	Mesh rightMesh;
	[SerializeField]
	Mesh middleMesh;

	[SerializeField]
	TileVisual visualization;

	bool isInited;

	public int GroundIndex {
		get {
			return groundIndex;
		}
		set {
			groundIndex = value;
		}
	}

	public int DecoIndex {
		get {
			return decoIndex;
		}
		set {
			decoIndex = value;
		}
	}

	public bool IsDying {
		get {
			return isDying;
		}
	}

	public bool IsChasm {
		get {
			return isChasm;
		}
		set {
			isChasm = value;
		}
	}

	public bool IsLeft {
		get {
			return isLeft;
		}
		set {
			isLeft = value;
		}
	}

	public bool IsRight {
		get {
			return isRight;
		}
		set {
			isRight = value;
		}
	}

	public TileVisual Visualization {
		get {
			return visualization;
		}
	}

	/// <summary>
	/// Uses DestroyImmediate so the old visual is gone before a replacement is attached.
	/// </summary>
	public void RemoveVisualization ()
	{
		if (visualization != null) {
			DestroyImmediate (visualization.gameObject);
			visualization = null;
		}
	}

	public void SetVisualization (TileVisual visualization)
	{
		// Passes -1 as the deco override to TileController.SetTile.
		SetVisualization (visualization, -1);
	}

	/// <summary>
	/// After parenting, resets the new visual's local position, local scale and world rotation.
	/// ApplyMesh runs last, so it reads the flags as they stand after TileController.SetTile.
	/// </summary>
	public void SetVisualization (TileVisual visualization, int decoOverride)
	{
		RemoveVisualization ();

		this.visualization = visualization;
		visualization.transform.parent = transform;
		visualization.transform.localPosition = new Vector3 (0, 0, 0);
		visualization.transform.localScale = new Vector3 (1, 1, 1);
		visualization.transform.eulerAngles = new Vector3 (0, 0, 0);

		TileController.Instance.SetTile (this, decoOverride);

		ApplyMesh ();
	}

	void OnSpawned ()
	{
		isDying = false;
	}

	void OnDespawned ()
	{
		isDying = false;
	}

	public void Die ()
	{
		isDying = true;
		TileController.Instance.RemoveTile (this);
	}

	void Init ()
	{
		if (isInited) {
			return;
		}

		isInited = true;
	}

	/// <summary>
	/// Moves left by speed times delta: a speed of 4 and a delta of 0.02 give 0.08 units.
	/// </summary>
	public void ProcessMove (float sharedDelta)
	{
		float deltaMovement = TileController.Instance.TileResultSpeed * sharedDelta;
		transform.position -= new Vector3 (deltaMovement, 0, 0);
	}

	public void SetGroundSprite (int index)
	{
		// The index is stored even without a visual.
		groundIndex = index;

		if (visualization != null) {
			visualization.top.spriteId = groundIndex;
		}
	}

	public void SetDeco (int index)
	{
		decoIndex = index;

		if (visualization != null) {
			visualization.deco1.spriteId = decoIndex;
		}	
	}

	/// <summary>
	/// Sets each deco parent's y scale to 4 divided by the tile's y scale, so a tile scaled 2 gets
	/// 2 and the product stays 4. The cover deco is shown only when the argument is true.
	/// </summary>
	public void ShowDeco (bool showeCoverDeco)
	{
		Init ();

		if (visualization != null) {
			visualization.deco1.transform.parent.transform.localScale = new Vector3 (1, 4 / transform.localScale.y, 0.5f);
			visualization.deco2.transform.parent.transform.localScale = new Vector3 (1, 4 / transform.localScale.y, 0.5f);
			visualization.deco1.transform.gameObject.SetActive (true);
			visualization.deco2.transform.gameObject.SetActive (showeCoverDeco);
		}
	}

	public void HideDeco ()
	{
		if (visualization != null) {
			visualization.deco1.transform.gameObject.SetActive (false);
			visualization.deco2.transform.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Chasm takes precedence over the side flags, and left wins over right when both are set. Any
	/// other case gets the middle mesh.
	/// </summary>
	public void ApplyMesh ()
	{
		if (isChasm) {
			ApplyMiddleMesh ();
		} else {
			if (isLeft) {
				ApplyLeftMesh ();
			} else if (isRight) {
				ApplyRightMesh ();
			} else {
				ApplyMiddleMesh ();
			}
		}
	}

	void ApplyLeftMesh ()
	{
		if (visualization != null) {
			visualization.SetMesh (leftMesh);
		}
	}

	void ApplyRightMesh ()
	{
		if (visualization != null) {
			visualization.SetMesh (rightMesh);
		}
	}

	void ApplyMiddleMesh ()
	{
		if (visualization != null) {
			visualization.SetMesh (middleMesh);
		}
	}
}
