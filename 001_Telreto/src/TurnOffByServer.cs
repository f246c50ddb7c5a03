/*
 * Deactivates its GameObject once, in Start, when the API cache's table named hashToCheck maps
 * keyToCheck to valueToCheck; otherwise the object stays active.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

public class TurnOffByServer : MonoBehaviour {
  public string hashToCheck = "config_ui";
  public string keyToCheck = string.Empty;
  public string valueToCheck = "Y";

	// Use this for initialization
	void Start () {
    MemoryKeyValueCache memoryCache = ApiManager.Instance.Cache;
    Hashtable hashTable = memoryCache[hashToCheck] as Hashtable;
    // A value that is not a string becomes null here and so never matches valueToCheck.
    if (hashTable != null && hashTable.ContainsKey (keyToCheck) && (hashTable[keyToCheck] as string) == valueToCheck) {
      gameObject.SetActive(false);
    } else {
    }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
