/*
 * Caches one TextureModel component per URL, created on demand under a shared "Texture Models"
 * GameObject and forgotten on each scene load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class TextureStorage : StorageBase
    {
        private readonly Dictionary<string, TextureModel> _textureModelDictionary = new Dictionary<string, TextureModel>();

        /// <summary>
        /// A URL not seen before makes the getter create and store a new model.
        /// </summary>
        public TextureModel this[string url]
        {
            get
            {
                if (_textureModelDictionary.ContainsKey(url))
                {
                    return _textureModelDictionary[url];
                }
                return MakeTextureModel(url);
            }
        }

        public override void Init()
        {
            Debug.Log("TextureStorage => Init)");
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a URL already stored, which the indexer
        /// avoids by checking first. Init(null) runs before Url is assigned.
        /// </summary>
        public TextureModel MakeTextureModel(string url) {
            GameObject root = GameObject.Find("Texture Models");
            if(root == null) {
                root = new GameObject("Texture Models");
            }

            GameObject goTextureModel = new GameObject("TextureModel (" + url + ")");
            goTextureModel.transform.parent = root.transform;
            TextureModel modelTextureModel = goTextureModel.AddComponent<TextureModel>();
            modelTextureModel.Init(null);
            modelTextureModel.Url = url;
            _textureModelDictionary.Add(url, modelTextureModel);
            return modelTextureModel;
        }

        /// <summary>
        /// Only drops the dictionary entries, so the next lookup of a URL creates a fresh model.
        /// </summary>
        private void OnLevelWasLoaded() {
            _textureModelDictionary.Clear();
        }
    }
}
