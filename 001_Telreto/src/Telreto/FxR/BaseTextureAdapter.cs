/*
 * An abstract component contract that exposes one settable main texture for subclasses to
 * implement.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public abstract class BaseTextureAdapter : MonoBehaviour
	{
		public abstract Texture mainTexture { get; set; }
	}
}
