/*
 * Empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using Telreto.FxR.Api;

using UnityEngine;

public class AppStoreMarketBinding : MonoBehaviour {
}
