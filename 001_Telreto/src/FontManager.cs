/*
 * Keeps one font for the scene, loading it from ResourceManager in Awake and switching its
 * material to the configured shader. The Instance getter finds the component through
 * GameObject.Find on lookupName and caches it until OnDestroy clears the cache. Once other code
 * sets IsRecentlyFontAtlasUpdate, the next LateUpdate marks every UILabel2 as changed and calls
 * LateUpdateForFont on every UIPanel, then clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FontManager : MonoBehaviour {
    protected static string lookupName = "FontManager";
    private static FontManager instance;

    /// <summary>
    /// Returns null when no object named lookupName exists. Awake does the renaming, so a lookup
    /// before Awake runs can miss this object.
    /// </summary>
    public static FontManager Instance {
        get {
            if (instance == null) {
                GameObject obj = GameObject.Find(lookupName);
                if (obj == null) {
                    return null;
                }
                instance = obj.GetComponent<FontManager>();
                return instance;
            } 
            else {
                return instance;
            }
        }
    }

    [SerializeField]
    private Font font;
    [SerializeField]
    private Material fontMaterial;
    [SerializeField]
    private Shader shaderToUse;

    [NonSerialized]
    public bool IsRecentlyFontAtlasUpdate = false;

    public FontManager() {
    }

	void Awake () {
        // GameObject.Find in Instance can only locate this object after this rename.
        this.gameObject.name = lookupName;
        GetFont();
	}

    protected void OnDestroy() {
        instance = null;
    }
	
    public Font FontToUse {
        get {
            return font;
        }
        set {
            font = value;
        }
    }
    public void LateUpdate() {
        if (!IsRecentlyFontAtlasUpdate) {
            return;
        }
        // The flag is cleared before the refresh, so one set causes one refresh pass.
        IsRecentlyFontAtlasUpdate = false;
        foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UILabel2))) {
            UILabel2 label2 = o as UILabel2;
            if (label2 != null) {
                label2.MarkAsChanged();
            }
        }
        foreach(UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UIPanel))) {
            UIPanel panel = o as UIPanel;
            if (panel != null) {
                panel.LateUpdateForFont();
            }
        }
    }

    void GetFont() {
        if (ResourceManager.Instance != null) {
            FontToUse = ResourceManager.Instance.LoadFontData();
        }
        if (FontToUse != null) {
            fontMaterial = FontToUse.material;
        }
        // The shader is assigned on the font's own material, so every renderer using that material
        // draws with shaderToUse.
        if (fontMaterial != null && fontMaterial.shader != shaderToUse) {
            Debug.Log("Set Font Shader from " + fontMaterial.shader + " to " + shaderToUse);
            fontMaterial.shader = shaderToUse;
        }
    }

    /// <summary>
    /// Requests "M" at size 1400, yields twice so two frames pass, then requests it at size 100.
    /// </summary>
    IEnumerator RequestBigFontCoroutine() {
        font.RequestCharactersInTexture("M", 1400);
        yield return 1f;
        yield return 1f;
        font.RequestCharactersInTexture("M", 100);
    }
}
