/*
 * Serializable name-and-value holder classes, so that Unity can serialize and edit keyed ints,
 * floats, strings, materials and prefab transforms as plain fields or lists.
 */
using System;
using UnityEngine;

#region Generic Pairs
[Serializable]
public class NameIntPair
{
    public string name;
    public int value;
}
[Serializable]
public class NameFloatPair
{
    public string name;
    public float value;
}
[Serializable]
public class NameStringPair
{
    public string name;
    public string value;
}
#endregion Generic Pairs

#region Prefab Pairs
[Serializable]
public class NameMaterialPair
{
    public string name;
    public Material material;
}
[Serializable]
public class NamePrefabPair
{
    public string name;
    public Transform prefab;
}
#endregion Prefab Pairs
