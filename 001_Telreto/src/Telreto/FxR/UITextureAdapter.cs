/*
 * Forwards the main texture of a UITexture through BaseTextureAdapter, finding the component on
 * first access and reusing it afterwards.
 */
using UnityEngine;
namespace Telreto.FxR
{
    [RequireComponent(typeof(UITexture))]
    public class UITextureAdapter : BaseTextureAdapter
    {
        private UITexture _texture;
        protected UITexture texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = GetComponent<UITexture>();
                }
                return _texture;
            }
        }

        public override Texture mainTexture
        {
            get
            {
                return texture.mainTexture;
            }
            set
            {
                texture.mainTexture = value;
            }
        }
    }
}
