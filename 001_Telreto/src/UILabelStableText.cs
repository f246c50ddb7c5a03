/*
 * Writes a fixed string to the UILabel2 on this object once, at Start, either as a TextManager key
 * or, with loadFromTextManager off, as literal text.
 */
using Telreto.FxR;
using UnityEngine;

public class UILabelStableText : MonoBehaviour {
    private bool hasSet;
    private bool isInited;
    private UILabel2 labelToUse;

    [SerializeField] private string stableString;
    [SerializeField] private bool loadFromTextManager = true;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (isInited)
            return;

        isInited = true;

        if (labelToUse == null)
        {
            labelToUse = GetComponent<UILabel2>();
        }

        if (labelToUse != null)
        {
            // The serialized default is true, so the string counts as a lookup key unless the flag
            // is cleared.
            if (loadFromTextManager)
            {
                labelToUse.text = TextManager.Instance[stableString];
            }
            else
            {
                labelToUse.text = stableString;
            }
        }
    }
}
