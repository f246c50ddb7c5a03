/*
 * Extends the sprite adapter contract with an abstract, settable two-component dimensions
 * property.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public abstract class BaseSlicedSpriteAdapter : BaseSpriteAdapter
	{
		public abstract Vector2 dimensions { get; set; }
	}
}
