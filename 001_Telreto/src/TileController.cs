using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

/// <summary>
/// Lays the ground of the run: spawns tile columns at the right edge from the current tile group,
/// scrolls them left at the running speed and removes them past the left edge. Each column takes
/// its height, chasm, decoration and objects from the group; the next group is chosen by
/// TileGroupSelector when the current one runs out.
/// </summary>
public class TileController : MonoBehaviour
{
	protected static TileController instance;
	protected static string lookupName = "TileController";

	[SerializeField]
	TileGroupSelector tileGroupSelector;
	[SerializeField]
	TileSetterHeight tileSetterHeight;
	[SerializeField]
	TileSetterTexture tileSetterTexture;
	[SerializeField]
	SpawnPool tilePool;
	[SerializeField]
	Transform tilePrefab;
	[SerializeField]
	float tileWidth = 4f;
	[SerializeField]
	float leftEdgeX = -40f;
	[SerializeField]
	float rightEdgeX = 40f;

	Transform visualizationPrefab;

	// In spawn order, so the last one is the rightmost.
	List<TileBehaviour> tiles = new List<TileBehaviour>();

	TileGroup currentGroup;
	int columnIndex;
	int lastHeightIndex;

	bool onlyDecoNoHeightChange;
	bool isGroupForBerserk;
	bool isGroupForStageUp;
	float berserkDuration;

	bool isInited;

	public static TileController Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find(lookupName);
				if (go == null) return null;
				instance = go.GetComponent<TileController>();
			}
			return instance;
		}
	}

	public TileGroupSelector TileGroupSelector {
		get {
			return tileGroupSelector;
		}
	}

	/// <summary>
	/// The scrolling speed in world units per second, with dash and berserk; zero once time ends.
	/// </summary>
	public float TileResultSpeed {
		get {
			return SpeedController.Instance.ResultSpeed;
		}
	}

	/// <summary>
	/// The scrolling speed without dash or berserk.
	/// </summary>
	public float TileResultSpeedIndependent {
		get {
			return SpeedController.Instance.ResultSpeedIndependant;
		}
	}

	/// <summary>
	/// The y that chasm columns stand at, so objects over a chasm are placed from it.
	/// </summary>
	public float BottomHeight {
		get {
			return tileSetterHeight.BottomHeight;
		}
	}

	/// <summary>
	/// While true, new columns are ground at the last height, whatever the group says.
	/// </summary>
	public bool OnlyDecoNoHeightChange {
		get {
			return onlyDecoNoHeightChange;
		}
	}

	void Awake()
	{
		this.gameObject.name = lookupName;
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// The screen starts covered with flat ground, and the first group begins at the right edge.
	/// </summary>
	void Init()
	{
		if (isInited) {
			return;
		}
		isInited = true;

		currentGroup = tileGroupSelector.CurrentTileGroup;
		columnIndex = 0;
		while (RightmostX() < rightEdgeX) {
			SpawnColumn(RightmostX() + tileWidth, false);
		}
	}

	/// <summary>
	/// Every tile moves by the same delta so the columns stay joined.
	/// </summary>
	void Update()
	{
		Init();

		float sharedDelta = Time.deltaTime;
		foreach (TileBehaviour tile in tiles.ToArray()) {
			tile.ProcessMove(sharedDelta);
			if (tile.transform.position.x < leftEdgeX) {
				tile.Die();
			}
		}

		while (RightmostX() < rightEdgeX) {
			SpawnColumn(RightmostX() + tileWidth, true);
		}
	}

	float RightmostX()
	{
		if (tiles.Count == 0) {
			return leftEdgeX - tileWidth;
		}
		return tiles[tiles.Count - 1].transform.position.x;
	}

	/// <summary>
	/// Columns not from the group are flat ground with no objects.
	/// </summary>
	void SpawnColumn(float x, bool isFromGroup)
	{
		TileGroup.Column column = null;
		if (isFromGroup) {
			if (columnIndex >= currentGroup.Columns.Count) {
				MoveToNextGroup();
			}
			if (columnIndex < currentGroup.Columns.Count) {
				column = currentGroup.Columns[columnIndex];
				columnIndex++;
			}
		}

		bool isChasm = column != null && column.IsChasm && !onlyDecoNoHeightChange;
		int heightIndex = lastHeightIndex;
		if (column != null && !column.IsChasm && !onlyDecoNoHeightChange) {
			heightIndex = column.HeightIndex;
		}

		TileBehaviour previous = tiles.Count > 0 ? tiles[tiles.Count - 1] : null;
		TileBehaviour tile = tilePool.Spawn(tilePrefab).GetComponent<TileBehaviour>();
		tile.transform.position = new Vector3(x, 0, transform.position.z);
		tile.IsChasm = isChasm;
		tile.IsLeft = !isChasm && previous != null && previous.IsChasm;
		tile.IsRight = false;
		if (isChasm) {
			tileSetterHeight.SetHeight(tile, BottomHeight);
			// The ground before a chasm is its right edge.
			if (previous != null && !previous.IsChasm) {
				previous.IsRight = true;
				previous.ApplyMesh();
			}
		} else {
			tileSetterHeight.SetHeight(tile, heightIndex);
			lastHeightIndex = heightIndex;
		}

		tile.SetVisualization(NewVisualization());
		if (!isChasm) {
			tile.ShowDeco(column != null && column.HasCoverDeco);
		}

		if (column != null) {
			SpawnObjects(column, tile);
		}
	}

	/// <summary>
	/// Objects stand on the column's top, or on the bottom over a chasm; floating ones add the
	/// height that ObjectController gives their position.
	/// </summary>
	void SpawnObjects(TileGroup.Column column, TileBehaviour tile)
	{
		float groundY = BottomHeight;
		if (!tile.IsChasm) {
			groundY = tile.transform.position.y + tile.transform.localScale.y / 2f;
		}
		EnemySpawner enemySpawner = StageController.Instance.enemySpawner;
		foreach (OnTileObject onTileObject in column.GroundObjects) {
			enemySpawner.SpawnObject(onTileObject.Type, onTileObject.Drop, groundY, 0f);
		}
		foreach (OnTileObject onTileObject in column.FloatingObjects) {
			enemySpawner.SpawnObject(onTileObject.Type, onTileObject.Drop, groundY, BuoyantHeight(onTileObject.yPos));
		}
	}

	float BuoyantHeight(OnTileObject.Position position)
	{
		ObjectController objectController = ObjectController.Instance;
		switch (position) {
			case OnTileObject.Position.High:
				return objectController.BuoyantHighHeight;
			case OnTileObject.Position.Low:
				return objectController.BuoyantLowHeight;
			case OnTileObject.Position.High2:
				return objectController.BuoyantHigh2Height;
			case OnTileObject.Position.Middle2:
				return objectController.BuoyantMiddle2Height;
			case OnTileObject.Position.Low2:
				return objectController.BuoyantLow2Height;
			default:
				return objectController.BuoyantMiddleHeight;
		}
	}

	/// <summary>
	/// While a berserk or stage-up group was asked for, the next group is of the same kind.
	/// </summary>
	void MoveToNextGroup()
	{
		ScoreModel scoreModel = ScoreController.Instance.ScoreModel;
		tileGroupSelector.ResetTileGroupToUse((int)scoreModel.Distance, scoreModel.Kills, scoreModel.DamageGiven, isGroupForBerserk, berserkDuration, isGroupForStageUp, currentGroup);
		currentGroup = tileGroupSelector.CurrentTileGroup;
		columnIndex = 0;
	}

	TileVisual NewVisualization()
	{
		Transform visualization = Instantiate(visualizationPrefab) as Transform;
		return visualization.GetComponent<TileVisual>();
	}

	/// <summary>
	/// Called by TileBehaviour.SetVisualization. A decoOverride of 0 or more keeps that sprite
	/// index; -1 takes the next one in TileSetterTexture's cycle.
	/// </summary>
	public void SetTile(TileBehaviour tile, int decoOverride)
	{
		if (!tiles.Contains(tile)) {
			tiles.Add(tile);
		}

		if (decoOverride >= 0 && !tile.IsChasm) {
			tileSetterTexture.SetTextureWithIndex(tile, decoOverride);
		} else {
			tileSetterTexture.SetTexture(tile);
		}

		// A tile made while the ambient colour fades joins the fade.
		if (StageController.Instance != null && StageController.Instance.Passed != 0f) {
			tile.Visualization.ApplyAmbient();
		}
	}

	/// <summary>
	/// Called by TileBehaviour.Die.
	/// </summary>
	public void RemoveTile(TileBehaviour tile)
	{
		tiles.Remove(tile);
		tile.RemoveVisualization();
		tilePool.Despawn(tile.transform);
	}

	/// <summary>
	/// Takes the stage's tile visual and puts a new one on every tile, keeping its sprites and
	/// cover decoration.
	/// </summary>
	public void ChangeTileAtlas(Transform visualization)
	{
		visualizationPrefab = visualization;

		foreach (TileBehaviour tile in tiles.ToArray()) {
			bool hasCoverDeco = tile.Visualization != null && tile.Visualization.deco2.gameObject.activeSelf;
			tile.SetVisualization(NewVisualization(), tile.DecoIndex);
			if (!tile.IsChasm) {
				tile.ShowDeco(hasCoverDeco);
			}
		}
	}

	public void ApplyTileAmbient()
	{
		foreach (TileBehaviour tile in tiles) {
			if (tile.Visualization != null) {
				tile.Visualization.ApplyAmbient();
			}
		}
	}

	/// <summary>
	/// Turning it on switches to a new group at once: a berserk group for berserk, the empty group
	/// for a stage-up, otherwise the next fitting group. Turning it off lets heights change again
	/// and lets the next group be chosen as usual.
	/// </summary>
	public void SetOnlyDecoNoHeightChange(bool isOn, bool isForBerserk, float berserkDuration, bool isForStageUp)
	{
		Init();

		onlyDecoNoHeightChange = isOn;
		isGroupForBerserk = isOn && isForBerserk;
		isGroupForStageUp = isOn && isForStageUp;
		this.berserkDuration = berserkDuration;
		if (isOn) {
			MoveToNextGroup();
		}
	}

	/// <summary>
	/// The stage's own groups replace the tutorial ones, starting from its start group.
	/// </summary>
	public void ResetAfterTutorial()
	{
		Init();

		tileGroupSelector.ReLoadAfterTutorialEnds();
		currentGroup = tileGroupSelector.CurrentTileGroup;
		columnIndex = 0;
	}
}
