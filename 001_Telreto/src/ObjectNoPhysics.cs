/*
 * Moves the object left each frame by the tile scroll speed times frame time; setting
 * ShouldWalkAgainstTile stops that drift.
 */
using UnityEngine;

public class ObjectNoPhysics : MonoBehaviour {	
	[SerializeField]
	private bool shouldWalkAgainstTile;

	public bool ShouldWalkAgainstTile
	{
		get { return shouldWalkAgainstTile; }
		set { shouldWalkAgainstTile = value; }
	}

	void Update ()
	{
		if (shouldWalkAgainstTile == true)
		{
			return;
		}

		transform.position -= new Vector3(TileController.Instance.TileResultSpeed * Time.deltaTime, 0, 0);
	}
}
