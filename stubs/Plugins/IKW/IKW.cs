// Stand-in for the IKW native plug-in component that PluginManager adds to its object: does nothing.
using UnityEngine;

public class IKW : MonoBehaviour
{
}
