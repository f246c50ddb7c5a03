/*
 * Finds this component on a scene GameObject by name and caches it; the app-id fields are only
 * stored, and the lifecycle methods are empty.
 */
using UnityEngine;

public class CPIManager : MonoBehaviour {
	static bool didFindBefore = false;
	static CPIManager instance;
	protected static string lookupName = "CPIManager";
	
	public static CPIManager Instance {
		get { 
			// A missing GameObject is searched for again on every call, but once an object is
			// found without the component, null is returned from then on without searching.
			if (instance == null && didFindBefore == false) {
				GameObject go = GameObject.Find (lookupName);
				if (go != null)
					instance = go.GetComponent <CPIManager>();
				else
					return null;
					
				if (instance == null) {
					Debug.Log ("Couldn't find GameObject: " + lookupName);
				}
				didFindBefore = true;
				return instance;
			}else{
				return instance;
			}
		}
	}

	public string FacebookAndroidAppId;
	public string FacebookIosAppId;
	public string TnkAndroidAppId;
	public string TnkIosAppId;
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void ActionCompleted() {
	
		
	}
}
