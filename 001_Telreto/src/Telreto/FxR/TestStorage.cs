/*
 * Holds debug tile-selection state: a jump flag, a selected index and the tile names read from the
 * normal stage data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Telreto.FxR
{
	public class TestStorage : StorageBase
	{
		public bool IsDebug;
		public bool TileJumpActive;
		public int TileSelectIndex;
		
		List<string> TileNameList = new List<string>();
		public List<string> tileNameList { get { return TileNameList; } }

		public override void Init()
		{
			base.Init();

			tileSelectInit();
			IsDebug = false;
			
			Debug.Log("TestStorage => Init)");
		}

		private void tileSelectInit()
		{
			TileJumpActive = false;
			TileSelectIndex = 0;
		}

		public void TileNameInit()
		{
			tileNameList.Clear();
			
			var fileContent = ResourceManager.Instance.LoadTileText("Stage_Normal.json", ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
			ArrayList jsonList = MiniJSON.jsonDecode(fileContent) as ArrayList;
			// Walks the decoded array backwards, so index 0 of the name list is the last entry in
			// the file.
			for (int i = jsonList.Count - 1; i >= 0; --i)
			{
				var item_container = jsonList[i] as Hashtable;
				tileNameList.Add(item_container["Name"] as string);
			}
		}

		public string FindTileName(int index)
		{
	        // An index outside 0 to Count-1 throws ArgumentOutOfRangeException, and the list stays
	        // empty until TileNameInit has run.
	        return tileNameList[index];
	    }
	}
}
