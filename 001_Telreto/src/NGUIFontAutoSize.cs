/*
 * Shrinks a label's font size and scale so that its text fits a target width. Start calls
 * AdjustSize, which adds up the width of each character at originalFontSize and divides that total
 * by originalLineSize. It then divides originalFontSize by that ratio, subtracts one, and never
 * lets the result exceed originalFontSize.
 */
using UnityEngine;

public class NGUIFontAutoSize : MonoBehaviour {
    private UILabel2 uiLabel;
    [SerializeField] private float originalLineSize = 200;
    [SerializeField] private float originalFontSize = 20;

	public void Start () {
        AdjustSize();
	}

    public void AdjustSize() {
        uiLabel = GetComponent<UILabel2>();
        if (uiLabel != null) {
            // Returning on empty text keeps the ratio from being zero, which would make the
            // division below blow up.
            if (uiLabel.text.Length <= 0) {
                return;
            }

            var charInfo = new CharacterInfo();
                var tmpLineSize = 0f;
                foreach (var c in uiLabel.text.ToCharArray()) {
                    if (uiLabel.font.GetCharacterInfo(c, out charInfo, (int)originalFontSize)) {
                        tmpLineSize += charInfo.width;
                    }
                    else {
                        tmpLineSize += (int)originalFontSize; // if we dont have the char info, assume it's one character big
                    }
                }

            var ratio = tmpLineSize / originalLineSize;
            // Example: a width of 400 against originalLineSize 200 gives ratio 2, so the size is
            // 20/2 - 1 = 9. Text of width 100 gives 20/0.5 - 1 = 39, which is capped back to 20.
            uiLabel.fontSize = Mathf.Min((int)originalFontSize, (int)(originalFontSize / ratio) - 1);
            uiLabel.transform.localScale = new Vector3(Mathf.Min(originalFontSize, Mathf.Floor(originalFontSize / ratio) - 1), Mathf.Min(originalFontSize, Mathf.Floor(originalFontSize / ratio) - 1), uiLabel.transform.localScale.z);
        }
    }
}
