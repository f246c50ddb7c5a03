using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;

namespace Telreto.FxR
{
public class FeverManager : MonoBehaviour {
	public float MinRequestIntervalSec = 5f;
    //FeverManager is singleton
	private static bool didFindBefore = false;
	private static FeverManager instance;
	protected static string lookupName = "FeverManager";
    private List<int> openedFlag;

    //FeverData data store
	[SerializeField] private List<FeverData> _feverDataList = new List<FeverData>();
	//if you hit condition of Fever
	//recalculated by IsFeverActive
	[SerializeField]private bool _isFeverActive;

	/// <summary>
	/// Starts far in the past so the first RequestFeverData always passes the interval check.
	/// </summary>
	double _lastRequest = int.MinValue;

	public static FeverManager Instance
	{
		get
		{
			if (instance == null && didFindBefore == false)
			{
				instance = GameObject.Find(lookupName).GetComponent<FeverManager>();
				
				if (instance == null)
				{
					Debug.Log("Couldn't find GameObject: " + lookupName);
				}
				
				// Set even when the lookup fails, so later calls never search again.
				didFindBefore = true;
				
				return instance;
			}
			else
			{
				return instance;
			}
		}
	}

	/// <summary>
	/// Has a side effect: the first query records the id and returns false, and later queries
	/// return true. Needs Awake to have run.
	/// </summary>
	public bool IsAlreadyOpened(int feverID)
	{
		if (openedFlag.Contains (feverID))
		{
			return true;
		}

		openedFlag.Add (feverID);

		return false;
	}


	//read only, recalculated on each access
	public bool IsFeverActive{
		get{
			_isFeverActive = false;
			foreach(FeverData feverData in _feverDataList){
				// Both bounds are exclusive, so a fever is active only strictly between StartTime
				// and EndTime.
				if(feverData.StartTime < TimeUtil.UnixTimeNow() && TimeUtil.UnixTimeNow() < feverData.EndTime){
					_isFeverActive = true;
					return _isFeverActive;
				}
			}
			return _isFeverActive;
		}
	}
	//only return first active fever data
	public FeverData CurrentFeverData{
		get{
			// The list is sorted by StartTime descending, so this is the latest-starting active
			// entry.
			foreach(FeverData feverData in _feverDataList){
				if(feverData.StartTime < TimeUtil.UnixTimeNow() && TimeUtil.UnixTimeNow() < feverData.EndTime){
					return feverData;
				}
			}
			return null;
		}
	}

	//get and broadcast from FeverData
	public string EventTitle{
		get{
			if(CurrentFeverData == null){
				return string.Empty;
			}
			return CurrentFeverData.Title;
		}

	}
	//get and broadcast from FeverData
	public string EventMainMessage{
		get{
			if(CurrentFeverData == null){
				return string.Empty;
			}
			return CurrentFeverData.MainMessage;
		}
	}
	public string EventSubMessage{
		get{
			if(CurrentFeverData == null){
				return string.Empty;
			}
			return CurrentFeverData.SubMessage;
		}
	}


	//getter of Ruby active magnification
	//getter and hit-check of Ruby Active fever
	//return multiplier
	public int RubyCoefficient{
		get{
			int coefficient = 1;
			// GetFeverSubValue returns 1 when nothing applies. For example, active RUBY sub types
			// "2" and "3" give 3.
			coefficient = GetFeverSubValue(FeverType.RUBY);

			return coefficient;
		}
	}

	//getter of experience active magnification
	//getter and hit-check of Experience Active fever
	//return multiplier
	public int ExpMultiplier{
		get{
			int multiplier = 1;
			multiplier = GetFeverSubValue(FeverType.INCREASE_EXP);

			return multiplier;
		}
	}

	//send to server to get FeverData (by api)
	//check elapsed time, to avoid too many api request
	public void RequestFeverData(Action successAction, ApiManager.OnFailed failedAction = null)
	{
        // Within MinRequestIntervalSec of the last real request, no call is made. The UI is still
        // refreshed and success is reported from the stored list.
        if(_lastRequest + MinRequestIntervalSec > Time.realtimeSinceStartup) {
            broadcastFeverUIRefresh();

            if(successAction != null)
            {
                successAction();
            }

            return;
        }

        ForceRequestFeverData(successAction, failedAction);
	}

	public void ForceRequestFeverData(Action successAction, ApiManager.OnFailed failedAction = null)
	{
        // While the in-game scene is loaded, this returns without calling either callback.
        if(SceneLoadManager.Instance.IsInGameLoaded)
        {
            return;
        }

        MemoryKeyValueCache cache = ApiManager.Instance.Cache;

        // No config, or using_fever not "Y", counts as success. The stored list is left as it is
        // and the throttle time is not updated.
        if (!cache.ContainsKey("config_fever"))
        {
            broadcastFeverUIRefresh();

            if (successAction != null)
            {
                successAction();
            }
            //return instantly
            return;
        }

        Hashtable config_fever = cache["config_fever"] as Hashtable;

        if (       !config_fever.ContainsKey("using_fever") 
               || (config_fever["using_fever"] as string) != "Y")
        {
            broadcastFeverUIRefresh();

            if (successAction != null)
            {
                successAction();
            }
            //return instantly
            return;
        }

        // Set before the call, so a failed request also holds off the next RequestFeverData.
        _lastRequest = Time.realtimeSinceStartup;
        //only if fever is enabled in config
        //get fever data from api
        ApiManager.Instance.CallApi(
			"fever",
			//empty data = no request-parameter
			new Hashtable(),
			//on api response
			//set to Fever-Data and check Fever now
			(Hashtable datas) =>
			{
				SetFeverData(datas);
                broadcastFeverUIRefresh();
                if (IsFeverActive)
                {
                    waitUntilFeverEnd();
                }

                if (successAction != null)
                {
                    successAction();
                }

                return;
			},
			//error handling
			//same as other api manager calls 
			(int errorCode, string errorMessage, Hashtable param) =>
			{
				if (failedAction != null)
				{
					failedAction(errorCode, errorMessage, param);
				}
                return;
			});
	}

	//check with active type result
	//hit type by type
	//true if any of the types is active
	public bool CheckFeverState(params FeverType[] types)
	{
		if(!IsFeverActive){
			return false;
		}
		bool state = false;
		LoopEntireActiveInfo((ActiveInfo info)=>{
			foreach(FeverType type in types){
				if(info.Type == type){
					state = true;
				}
			}
		});

		return state;
	}

	//check with fever data
	//hit type by type
	//get sub value of Active fever magnifications af multiple types
	//if have multiple active of same type, use maximum magnification value
	public int GetFeverSubValue(FeverType type){
		int val = 1;
		if(CheckFeverState(type)){
			LoopEntireActiveInfo((ActiveInfo info)=>{
				int tempVal;
				//check and set maximum coefficient value
				if(info.Type == type && int.TryParse(info.SubType, out tempVal)){
					if(val < tempVal){
						val = tempVal;
					}
				}
			});
		}

		return val;
	}


	//set FeverData and parse
	private void SetFeverData(Hashtable datas){
		// Cleared before parsing, so a response without fever_list ends every fever.
		_feverDataList.Clear();
		if(checkFeverDataExist (datas)) {
			ArrayList feverList = datas["fever_list"] as ArrayList;
			foreach(Hashtable feverData in feverList){
				_feverDataList.Add(new FeverData(feverData));
			}
		}
		//if you get Fever Datas, sort by StartTime(pushed datetime)
		//this have use to show newest data sort to first index
		if(_feverDataList.Count > 0){
			// Sorted newest start first. For example, starts 100, 300, 200 become 300, 200, 100.
			_feverDataList.Sort(
				(FeverData a, FeverData b) =>
				{
					//previous minus decent
					return a.StartTime.CompareTo(b.StartTime)*-1;
				}
			);
		}

	}

	//do loop entire ActiveInfo
	//only fever has set flags
	//converter Action of single ActiveInfo
	//need Action calling Variable(single instance)
	private void LoopEntireActiveInfo(Action<ActiveInfo> action){
			foreach(FeverData feverData in _feverDataList){
				if(feverData.StartTime < (int)TimeUtil.UnixTimeNow() && (int)TimeUtil.UnixTimeNow() < feverData.EndTime){
					foreach(ActiveInfo info in feverData.ActiveInfoList){
						if(action != null && info != null){
							action(info);
						}
					}
				}
			}
	}

	//check Fever Data gotten or null
	private bool checkFeverDataExist(Hashtable data){
		if(data == null){
			return false;
		}
		if(!data.ContainsKey("fever_list")){
			return false;
		}
		ArrayList feverList = data["fever_list"] as ArrayList;
		if(feverList.Count > 0){
			return true;
		}
		return false;
	}

	//check Fever end(pushed shortest data)
	//call refresh using set API Request
	private void waitUntilFeverEnd(){
		// Waits on the latest-starting active entry, which may not be the first to end.
		FeverData data = CurrentFeverData;

		// The extra second makes the coroutine fire after EndTime, when the strict check is
		// already false. For example, EndTime 1000 at now 990 waits 11 s.
		int sec = (int)(data.EndTime - TimeUtil.UnixTimeNow()) + 1;

        // Stops any earlier end timer, and every other coroutine on this component, so only one
        // wait runs.
        StopAllCoroutines();
        StartCoroutine(waitFeverEndCoroutine(sec));
    }

    private IEnumerator waitFeverEndCoroutine(int duration)
    {
        yield return new WaitForSeconds(duration);

        broadcastFeverUIRefresh();
        // Bypasses the interval check. If another fever is still active, its response starts the
        // next wait.
        ForceRequestFeverData(() =>
        {
            broadcastFeverUIRefresh();
        },
        null);
    }


    //event handler for change Fever state
    //request open/close fever UI
	public event Action FeverStateChange;
	private void broadcastFeverUIRefresh(){
		if(FeverStateChange != null){
			FeverStateChange();
		}
	}


	//awake create instance of Fever_Data list
	void Awake(){
		// Replaces any serialized list with an empty one. openedFlag must exist before
		// IsAlreadyOpened is called.
		_feverDataList = new List<FeverData>();
        openedFlag = new List<int>();
	}

}
}
