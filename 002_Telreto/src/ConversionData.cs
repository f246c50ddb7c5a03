/*
 * Holds a flag for opening a start page, a URL and a consent flag. Each is exposed through a
 * read-write property over a private field that Unity serializes.
 */
using System;
using UnityEngine;

[Serializable]
public class ConversionData
{
    public ConversionData(bool openStartPage, string url, bool consent)
    {
        this.openStartPage = openStartPage;
        this.url = url;
        this.consent = consent;
    }

    public bool OpenStartPage
    {
        get { return openStartPage; }
        set { openStartPage = value; }
    }

    public string Url
    {
        get { return url; }
        set { url = value; }
    }

    public bool Consent
    {
        get { return consent; }
        set { consent = value; }
    }

    [SerializeField]
    bool openStartPage;
    [SerializeField]
    string url;
    /// <summary>
    /// This field is serialized like the others but is not shown for editing in the Inspector.
    /// </summary>
    [SerializeField, HideInInspector]
    bool consent;
}
