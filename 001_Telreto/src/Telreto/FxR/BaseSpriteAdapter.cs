/*
 * An abstract component contract that exposes a settable color and a separate settable alpha for
 * subclasses to implement.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public abstract class BaseSpriteAdapter : MonoBehaviour
	{
		public abstract Color color	{ get; set; }
		public abstract float alpha	{ get; set; }
	}
}
