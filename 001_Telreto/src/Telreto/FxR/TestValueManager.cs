/*
 * Serves test data stored as a JSON object in a TextAsset assigned in the inspector; entries are
 * looked up by id through a singleton found by GameObject name once.
 */
using System;
using System.Collections;

using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR {
  public class TestValueManager : MonoBehaviour {
    [SerializeField] TextAsset testJson;
    
    protected static string lookupName = "TestValueManager";

    protected static bool didFindBefore;
    private static TestValueManager instance;
    public static TestValueManager Instance {
      get {
          if (instance == null && !didFindBefore) {
              GameObject found = GameObject.Find(lookupName);
              instance = found != null ? found.GetComponent<TestValueManager>() : null;
              if (instance == null) Debug.Log("Couldn't find GameObject: "+lookupName);
              didFindBefore = true;
              return instance;
          }
          return instance;
      }
    }

    private Hashtable testHashTable;

    /// <summary>
    /// Parses the whole JSON text again on each call. Returns null when the root is not a JSON
    /// object, when the id is absent, or when its value is not itself an object.
    /// </summary>
    public Hashtable GetTestInfo(string id) {
      testHashTable = MiniJSON.jsonDecode(testJson.text) as Hashtable;

      if (testHashTable == null) {
        return null;
      }

      if( testHashTable.Contains(id) ) {
        return testHashTable[id] as Hashtable;
      }

      return null;
    }
  }
}
