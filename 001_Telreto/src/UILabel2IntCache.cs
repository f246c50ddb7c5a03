/*
 * Shows an integer on the UILabel2 of the same object, optionally wrapped in a prefix and suffix
 * that can be looked up in TextManager. Init runs once, from Start or from the first IntValue set,
 * whichever comes first.
 */
using Telreto.FxR;
using UnityEngine;

public class UILabel2IntCache : MonoBehaviour {
    private bool hasSet;
    private bool isInited;
    private UILabel2 labelToUse;

    [SerializeField] private bool usePrefixPostFix;
    [SerializeField] private string previousString;
    [SerializeField] private string nextString;

    [SerializeField] private bool loadFromTextManager;

    [SerializeField] private int previousValue;

    public UILabel2 LabelToUser
    {
        get { return labelToUse; }
    }

    public int IntValue
    {
        get { return previousValue; }
        set
        {
            // hasSet forces the first assignment to draw even when it equals the serialized
            // starting value; after that, only changed values rewrite the label.
            if (previousValue != value || !hasSet)
            {
                hasSet = true;
                previousValue = value;
                SetText(previousValue);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    private void SetText(int intValueToUse)
    {
        // Init runs here too because IntValue may be set before Start.
        Init();
        if (labelToUse != null)
        {
            if (usePrefixPostFix)
            {
                labelToUse.text = previousString + intValueToUse.ToString() + nextString;
            }
            else
            {
                labelToUse.text = intValueToUse.ToString();
            }
        }
    }

    private void Init()
    {
        if (isInited)
            return;

        isInited = true;

        // The serialized strings are replaced by their looked-up text; the isInited guard keeps
        // them from being looked up a second time.
        if (loadFromTextManager)
        {
            previousString = TextManager.Instance[previousString];
            nextString = TextManager.Instance[nextString];
        }


        if (labelToUse == null)
        {
            labelToUse = GetComponent<UILabel2>();
        }
    }
}
