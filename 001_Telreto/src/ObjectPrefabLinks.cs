/*
 * Holds an inspector-assigned list of NamePrefabPair entries for other components to read.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPrefabLinks : MonoBehaviour
{
	public List<NamePrefabPair> prefabsList;
}
