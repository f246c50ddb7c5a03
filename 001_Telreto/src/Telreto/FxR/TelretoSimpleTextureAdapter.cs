/*
 * Exposes a TelretoSimpleTexture's mainTexture through the BaseTextureAdapter interface, fetching
 * the required component on first access and caching it.
 */
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR {
    [RequireComponent(typeof (TelretoSimpleTexture))]
    public class TelretoSimpleTextureAdapter : BaseTextureAdapter {
        TelretoSimpleTexture  _texture;

        /// <summary>
        /// GetComponent runs again only while the cached reference is null.
        /// </summary>
        protected TelretoSimpleTexture  texture {
            get  {
                if (_texture == null)
                    _texture = GetComponent<TelretoSimpleTexture>();

                return _texture;
            }
        }

        public override Texture  mainTexture {
            set  {
                texture.mainTexture = value;
            }
            get  {
                return texture.mainTexture;
            }
        }
    }
}
