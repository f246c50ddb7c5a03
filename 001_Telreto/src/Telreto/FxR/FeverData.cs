using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
[System.Serializable]
//class of Event Fever data
//auto generate from api of fever data set (this class abstract one of fever data)
public class FeverData {
	[SerializeField] private int id;
	[SerializeField] private int startTime;
	[SerializeField] private int endTime;
	[SerializeField] private List<ActiveInfo> activeInfoList;
	[SerializeField] private string title;
	[SerializeField] private string mainMessage;
	[SerializeField] private string subMessage;

	/// <summary>
	/// Keeps the list non-null for instances that are not built from api data.
	/// </summary>
	public FeverData(){
		activeInfoList = new List<ActiveInfo>();
	}

	//converter from api data to fever data
	public FeverData(Hashtable data){
		this.activeInfoList = new List<ActiveInfo>();
		// The fields must hold boxed doubles, or the unbox throws. Any fraction is dropped, so 1.9
		// becomes 1.
		id = (int)(double)data["id"];
		startTime = (int)(double)data["start_time"];
		endTime = (int)(double)data["end_time"];
		title = (string)data["title"];
		mainMessage = (string)data["main_message"];
		subMessage = (string)data["sub_message"];
		ArrayList activeInfoList = data["active_info"] as ArrayList;
		foreach(object info in activeInfoList){
			// Null entries are skipped, so the list can be shorter than the api array.
			if(info != null){
				Hashtable table = info as Hashtable;
				this.ActiveInfoList.Add(new ActiveInfo(table));
			}
		}
	}

	public int Id{
		get{return id;}
	}
	//elapsed time from UNIX time zero
	public int StartTime{
		get{return startTime;}
	}
	//convert StartTime to DateTime
	public System.DateTime StartDateTime{
		get{return TimeUtil.UnixTimeStampToDateTime(startTime);}
	}
	//elapsed time from UNIX time ZERO
	public int EndTime{
		get{return endTime;}
	}
	//convert EndTime to DateTime
	public System.DateTime EndDateTime{
		get{return TimeUtil.UnixTimeStampToDateTime(endTime);}
	}
	//all of fever type
	//for check and calc
	public List<ActiveInfo> ActiveInfoList{
		get{return activeInfoList;}
	}
	public string Title{
		get{return title;}
	}
	public string MainMessage{
		get{return mainMessage;}
	}
	public string SubMessage{
		get{return subMessage;}
	}

	//get single ActiveInfo of FeverType
	public ActiveInfo GetActiveInfo(FeverType type){
		// Returns the first match in list order and ignores later entries of the same type.
		// GetFeverSubValue in FeverManager takes the maximum instead.
		foreach(ActiveInfo info in activeInfoList){
			if(info.Type.Equals(type)){
				return info;
			}
		}
		//hit nothing
		return null;
	}


}
}
