using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One named run of tile columns from the tile group definition, with the kill and stage limits
/// and the blacklist that TileGroupSelector reads when it picks the group to follow.
/// The definition of a group is a table with a "Tiles" list, one entry per column, left to right:
/// "Height" is an index into TileSetterHeight's list, and -1 makes a chasm; "Cover" (optional)
/// also shows the cover decoration; "Objects" (optional) lists {"Type", "Drop", "Position"}, where
/// an object with a "Position" (High, Middle, Low, High2, Middle2, Low2) floats that high, and one
/// without stands on the ground.
/// </summary>
public class TileGroup
{
	public class Column
	{
		public int HeightIndex;
		public bool HasCoverDeco;
		public List<OnTileObject> GroundObjects = new List<OnTileObject>();
		public List<OnTileObject> FloatingObjects = new List<OnTileObject>();

		public bool IsChasm {
			get {
				return HeightIndex < 0;
			}
		}
	}

	public int beforeKills;
	public int afterKills;
	public int beforeStage;
	public int afterStage;

	string nameOfGroup;
	List<string> blackList = new List<string>();
	List<Column> columns = new List<Column>();

	public string NameOfGroup {
		get {
			return nameOfGroup;
		}
	}

	public List<string> BlackList {
		get {
			return blackList;
		}
	}

	public List<Column> Columns {
		get {
			return columns;
		}
	}

	/// <summary>
	/// JSON numbers decode as double, so each is cast to double and then to int.
	/// </summary>
	public TileGroup(string nameOfGroup, Hashtable info)
	{
		this.nameOfGroup = nameOfGroup;

		ArrayList tiles = info["Tiles"] as ArrayList;
		if (tiles == null) {
			return;
		}
		foreach (object tileObj in tiles) {
			Hashtable tile = tileObj as Hashtable;
			Column column = new Column();
			column.HeightIndex = (int)(double)tile["Height"];
			column.HasCoverDeco = tile.ContainsKey("Cover") && (bool)tile["Cover"];

			ArrayList objects = tile["Objects"] as ArrayList;
			if (objects != null) {
				foreach (object objectObj in objects) {
					Hashtable objectInfo = objectObj as Hashtable;
					string type = objectInfo["Type"] as string;
					string drop = objectInfo.ContainsKey("Drop") ? objectInfo["Drop"] as string : string.Empty;
					if (objectInfo.ContainsKey("Position")) {
						column.FloatingObjects.Add(new OnTileObject(type, drop, objectInfo["Position"] as string));
					} else {
						column.GroundObjects.Add(new OnTileObject(type, drop));
					}
				}
			}
			columns.Add(column);
		}
	}

	/// <summary>
	/// A null blacklist (groups added without connection data) leaves the list empty, so every
	/// group may follow this one.
	/// </summary>
	public void SetConnectionInfo(int beforeKills, int afterKills, int beforeStage, int afterStage, ArrayList blackList)
	{
		this.beforeKills = beforeKills;
		this.afterKills = afterKills;
		this.beforeStage = beforeStage;
		this.afterStage = afterStage;

		this.blackList.Clear();
		if (blackList != null) {
			foreach (object name in blackList) {
				this.blackList.Add(name as string);
			}
		}
	}
}
