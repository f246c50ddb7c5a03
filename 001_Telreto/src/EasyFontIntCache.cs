/*
 * Shows an int or long on the EasyFontTextMesh of the same GameObject, redrawing only when an
 * assigned value differs, optionally between a prefix and a suffix. Init runs once, from Start or
 * from the first assignment, whichever comes first.
 */
using UnityEngine;

public class EasyFontIntCache : MonoBehaviour 
{
	/// <summary>
	/// Shared by both properties, so after either one is assigned, the other redraws only on a
	/// changed value.
	/// </summary>
	private bool hasSet = false;
	private bool isInited = false;
	private EasyFontTextMesh easyFontToUse;
	
	[SerializeField]
	private bool usePrefixPostFix = false;
	
	[SerializeField]
	private string previousString;
	[SerializeField]
	private string nextString;
	
	[SerializeField]
	private bool loadFromTextManager = false;
	
	[SerializeField]
	private int previousValue = 0;
	[SerializeField]
	private long previousLongValue = 0;
    public int IntValue
	{
		get
		{
			return previousValue;
		}
		set
		{
			// The !hasSet check makes the first assignment draw even when it equals the
			// serialized starting value, because nothing has been shown yet.
			if(previousValue != value || !hasSet)
			{
				hasSet = true;
				previousValue = value;
				SetText(previousValue);
			}
		}
	}
	
	public long LongValue
	{
		get
		{
			return previousLongValue;
		}
		set
		{
			if(previousLongValue != value || !hasSet)
			{
				hasSet = true;
				previousLongValue = value;
				SetText(previousLongValue);
			}
		}
	}
	
	void Start()
	{
		Init();
	}
	
	void SetText(int intValueToUse)
	{
		Init();
		
		// Without an EasyFontTextMesh on the GameObject, the value is still stored but nothing is
		// drawn.
		if(easyFontToUse != null)
		{
			if(usePrefixPostFix)
			{
				easyFontToUse.Text = previousString + intValueToUse.ToString() + nextString;
			}
			else
			{
				easyFontToUse.Text = intValueToUse.ToString();
			}
		}
	}
	
	void SetText(long longValueToUse)
	{
		Init();
		
		if(easyFontToUse != null)
		{
			if(usePrefixPostFix)
			{
				easyFontToUse.Text = previousString + longValueToUse.ToString() + nextString;
			}
			else
			{
				easyFontToUse.Text = longValueToUse.ToString();
			}
		}
	}
	
	void Init()
	{
		if(isInited)
		{
			return;
		}
		
		// Set before the lookups, so any later call returns at once and the prefix and suffix are
		// replaced only once.
		isInited = true;
		
		if(loadFromTextManager)
		{
			// The serialized strings act as keys and are overwritten by the looked-up text.
			previousString = Telreto.FxR.TextManager.Instance[previousString];
			nextString = Telreto.FxR.TextManager.Instance[nextString];
		}
		
		if(easyFontToUse == null)
		{
			easyFontToUse = GetComponent<EasyFontTextMesh>();
		}
	}
}
