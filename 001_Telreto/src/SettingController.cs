/*
 * Keeps named settings of four kinds (bool, float, name-to-float list, Vector2 list) in serialized
 * lists edited on the component, and serves them by name through lookup methods. The component
 * renames its GameObject in Awake so the static Instance getter can find it by that name and cache
 * it, and OnDestroy clears that cache. The first lookup call runs Init, which indexes each list
 * into a dictionary keyed by carrier name, so entries added to the lists after that are not found
 * by name.
 */
using UnityEngine;
using System.Collections.Generic;

using Telreto.FxR.GUI;

[System.Serializable]
public class BoolCarrier
{
	public string name;
	public bool value;
}

[System.Serializable]
public class FloatCarrier
{
	public string name;
	public float value;
}

[System.Serializable]
public class ListNtoFCarrier
{
	public string name;
	public List<NameFloatPair> value = new List<NameFloatPair>();
}

[System.Serializable]
public class ListVector2Carrier
{
	public string name;
	public List<Vector2> value;
}

public class SettingController : MonoBehaviour
{
	/// <summary>
	/// Cached component; null until Instance first finds it, and set back to null in OnDestroy.
	/// </summary>
	private static SettingController instance;
	bool isInited = false;

	[SerializeField]
	List<ListNtoFCarrier> listListNtoFCarrier = new List<ListNtoFCarrier> ();
	Dictionary<string, ListNtoFCarrier> dictionaryListNtoFCarrier = new Dictionary<string, ListNtoFCarrier> ();

	[SerializeField]
	List<ListVector2Carrier> listListVector2Carrier = new List<ListVector2Carrier> ();
	Dictionary<string, ListVector2Carrier> dictionaryListVector2Carrier = new Dictionary<string, ListVector2Carrier> ();

	[SerializeField]
	List<BoolCarrier> listBoolCarrier = new List<BoolCarrier> ();
	Dictionary<string, BoolCarrier> dictionaryBoolCarrier = new Dictionary<string, BoolCarrier> ();

	[SerializeField]
	List<FloatCarrier> listFloatCarrier = new List<FloatCarrier> ();
	Dictionary<string, FloatCarrier> dictionaryFloatCarrier = new Dictionary<string, FloatCarrier> ();

	/// <summary>
	/// Name the GameObject is given in Awake and the name Instance searches for; the lookup only
	/// succeeds while both match.
	/// </summary>
	protected static string lookupName = "SettingController";

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static SettingController Instance {
		// When no object named lookupName carries this component, it logs and returns null, and
		// the search is repeated on the next access.
		get {
			if (instance == null) {
				GameObject found = GameObject.Find (lookupName);
				if (found != null) {
					instance = found.GetComponent<SettingController> ();
				}
				if (instance == null) {
					Debug.Log ("Couldn't find GameObject: " + lookupName);
				}
				return instance;
			}
			return instance;
		}
	}

	void Awake ()
	{
		gameObject.name = lookupName;
	}

	void OnDestroy ()
	{
		instance = null;
	}

	public List<ListNtoFCarrier> ListListNtoFCarrier {
		get {
			return listListNtoFCarrier;
		}
	}

	public List<BoolCarrier> ListBoolCarrier {
		get {
			return listBoolCarrier;
		}
	}

	public List<FloatCarrier> ListFloatCarrier {
		get {
			return listFloatCarrier;
		}
	}

	/// <summary>
	/// Runs once, on the first lookup. Starts the hero effect before indexing. When two carriers of
	/// one kind share a name, only the first in list order is indexed and the later one can't be
	/// reached by name.
	/// </summary>
	void Init ()
	{
		if (isInited) {
			return;
		}

		isInited = true;

		HeroController.Instance.HeroEffect.Init ();

		foreach (ListNtoFCarrier node in listListNtoFCarrier) {
			if (!dictionaryListNtoFCarrier.ContainsKey (node.name)) {
				dictionaryListNtoFCarrier.Add (node.name, node);
			}
		}

		foreach (ListVector2Carrier node in listListVector2Carrier) {
			if (!dictionaryListVector2Carrier.ContainsKey (node.name)) {
				dictionaryListVector2Carrier.Add (node.name, node);
			}
		}

		foreach (BoolCarrier node in listBoolCarrier) {
			if (!dictionaryBoolCarrier.ContainsKey (node.name)) {
				dictionaryBoolCarrier.Add (node.name, node);
			}
		}

		foreach (FloatCarrier node in listFloatCarrier) {
			if (!dictionaryFloatCarrier.ContainsKey (node.name)) {
				dictionaryFloatCarrier.Add (node.name, node);
			}
		}
	}

	/// <summary>
	/// Returns null for an unknown name instead of throwing. The other three getters work the same
	/// way, each over its own dictionary.
	/// </summary>
	public ListNtoFCarrier GetNtoFCarrierWithName (string name)
	{
		Init ();
		if (!dictionaryListNtoFCarrier.ContainsKey (name)) {
			return null;
		}
		return dictionaryListNtoFCarrier [name];
	}

	public ListVector2Carrier GetListVector2CarrierWithName (string name)
	{
		Init ();
		if (!dictionaryListVector2Carrier.ContainsKey (name)) {
			return null;
		}
		return dictionaryListVector2Carrier [name];
	}

	public BoolCarrier GetBoolCarrierWithName (string name)
	{
		Init ();
		if (!dictionaryBoolCarrier.ContainsKey (name)) {
			return null;
		}
		return dictionaryBoolCarrier [name];
	}

	public FloatCarrier GetFloatCarrierWithName (string name)
	{
		Init ();
		if (!dictionaryFloatCarrier.ContainsKey (name)) {
			return null;
		}
		return dictionaryFloatCarrier [name];
	}
}
