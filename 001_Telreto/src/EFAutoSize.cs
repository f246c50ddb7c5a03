using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Shrinks an Easy Font text's size once at Start so its width fits within originalLineSize. It
/// never enlarges the text.
/// </summary>
public class EFAutoSize : MonoBehaviour {
	
	[SerializeField]
	float originalLineSize = 700;
	
	EasyFontTextMesh easyFontText;
	
	// Use this for initialization
	void Start ()
	{
		easyFontText = this.GetComponent<EasyFontTextMesh>();
		
		if(easyFontText != null)
		{
			// Line breaks and tabs are stripped first because the width sum treats the text as a
			// single line.
			easyFontText.Text = Regex.Replace(easyFontText.Text, @"\t|\n|\r", "");
			CharacterInfo character = new CharacterInfo();
			char[] charArray = easyFontText.Text.ToCharArray();
			float totalWidth = 0.0f;
			foreach(char c in charArray)
			{
				easyFontText._privateProperties.font.GetCharacterInfo(c, out character, easyFontText.FontSize);
				totalWidth += character.width;
			}
			
			// The font size is scaled by the ratio of the limit to the measured width. For size
			// 40, width 1400 and limit 700 the result is 20. Empty text gives a width of 0, and
			// the current size is then kept.
			easyFontText.FontSize = totalWidth > 0.0f ? Mathf.Min(easyFontText.FontSize, (int)(easyFontText.FontSize / totalWidth * originalLineSize)) : easyFontText.FontSize;
			easyFontText.Size = easyFontText.FontSize;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
