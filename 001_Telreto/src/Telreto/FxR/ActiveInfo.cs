using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
[System.Serializable]
//class of active info of event fever
//each fever have some of this
//type is for localization, and client program switch to use
public class ActiveInfo {
	[SerializeField] private FeverType type;
	[SerializeField] private string subType;

	public ActiveInfo (){}
	//it do convert hashtable from api into own object
	public ActiveInfo (Hashtable activeInfoTable){
		// A missing, non-string or unlisted code maps to UNKNOWN, because a null switch value
		// falls to default.
		switch(activeInfoTable["type"] as string){
			case "R": type = FeverType.RUBY; break;
			case "T": type = FeverType.TRAINING; break;
			case "BG": type = FeverType.GOTCHA; break;
			case "AE": type = FeverType.INCREASE_EXP; break;
			case "EA": type = FeverType.REDUCE_AP; break;
			default: type = FeverType.UNKNOWN; break;
		}
		// Kept as text for callers to parse. It is null when absent or not a string.
		subType = activeInfoTable["sub_type"] as string;
	}

	public FeverType Type{
		get{return type;}
	}
	//Value of sub_type
	//for calc of magnification or reduce
	public string SubType{
		get{return subType;}
	}


}
}
