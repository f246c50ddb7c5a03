using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{

/// <summary>
/// Result ranking popup view.
/// </summary>
public class ResultRankingPopupView : PopupView
{
	// Fields ------------------------------------------------------------
	
	/// <summary>
	/// 등장 연출에 소요되는 시간(초).
	/// </summary>
	public const float Duration = 4.0f;

	/// <summary>
	/// 표시되는 친구 수 최대치
	/// </summary>
	public const int MaxItem = 4;

	/// <summary>
	/// 표시될 친구 아이템들
	/// </summary>
	[SerializeField] private List<FriendItem> frienditem;

	/// <summary>
	/// 친구 카운트
	/// </summary>
	[SerializeField] private GameObject friendcount;

	/// <summary>
	/// 획득 포인트 카운트
	/// </summary>
	[SerializeField] private GameObject pointcount;

	/// <summary>
	/// 날 아이템
	/// </summary>
	[SerializeField] private GameObject user;
	
	/// <summary>
	/// 자랑하기 버튼이 있는 확인 버튼
	/// </summary>
	[SerializeField] private GameObject confirmButtonWithBoast;

	/// <summary>
	/// 자랑하기 버튼
	/// </summary>
	[SerializeField] private GameObject boastButtonWithBoast;

	/// <summary>
	/// 자랑하기 버튼이 없는 확인 버튼
	/// </summary>
	[SerializeField] private GameObject confirmButtonWithoutBoast;

	/// <summary>
	/// 자랑 횟수
	/// </summary>
	[SerializeField] private UILabel2 boastcount;

	/// <summary>
	/// 포인트 획득량
	/// </summary>
	[SerializeField] private UILabel2 boastpoint;
	
	/// <summary>
	/// 유저 프로필
	/// </summary>
	[SerializeField] private LazyTexture userprofile;

	/// <summary>
	/// 유저 닉네임
	/// </summary>
	[SerializeField] private UILabel2 usernickname;

	/// <summary>
	/// 유저 스코어
	/// </summary>
	[SerializeField] private UILabel2 userscore;
	
	/// <summary>
	/// 친구 카운트의 붉은 트레이 배경
	/// </summary>
	[SerializeField] private UISlicedSprite friendcountsprite;

	/// <summary>
	/// 친구 숫자 표시 라벨
	/// </summary>
	[SerializeField] private UILabel2 friendcountlabel;

	/// <summary>
	/// 배경 Raytout
	/// </summary>
	[SerializeField] private UISprite backgroundrayout;

	/// <summary>
	/// 리더 프로필
	/// </summary>
	[SerializeField] private UITexture leaderProfile;
	
	/// <summary>
	/// 고정 텍스트들의 번역
	/// </summary>
	[SerializeField] private StableLabels stableLabels;
	
	
	// Methods -----------------------------------------------------------

	/// <summary>
	/// 초기화 함수
	/// </summary>
	public override void Init()
	{
		// Base setup runs first so the popup is ready before its labels and buttons are filled in.
		base.Init();
		
		// Static labels are filled once here from the text table, so a locale change after Init is
		// not picked up.
		stableLabels.SetStableLabels(); // 고정 텍스트들 번역적인 설정
		// The boast and no-boast button sets are swapped as a group; only one confirm button is
		// ever active after this call.
		SetBoastButton(); // 번역에 따른 자랑버튼
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// 로캘에 따른 자랑 버튼 세팅
	/// </summary>
	public void SetBoastButton()
	{
		// The locale decides the layout: with boasting there is a confirm plus a boast button,
		// without it a single confirm button.
		if(LocalizationManager.Instance.UseBoast() == true)
		{
			confirmButtonWithBoast.SetActive(true);
			boastButtonWithBoast.SetActive(true);
			confirmButtonWithoutBoast.SetActive(false);
		}
		else
		{
			confirmButtonWithBoast.SetActive(false);
			boastButtonWithBoast.SetActive(false);
			confirmButtonWithoutBoast.SetActive(true);
		}
	}

	/// <summary>
	/// 출력 준비 설정
	/// </summary>
	public void ReadySetting()
	{
		// Everything that the animation later reveals is hidden here, so this must run before the
		// friend items and counts are printed.
		for(int i = 0; i < frienditem.Count; i++)
		{
			frienditem[i].SetActive(false);
		}
		friendcount.SetActive(false);
		backgroundrayout.enabled = false;
		pointcount.SetActive(false);
	}
	
	/// <summary>
	/// 친구 숫자에 의한 배치
	/// </summary>
	public void SettingPosition(int cnt)
	{
		// At MaxItem or more friends the items keep their authored positions; only one to three
		// friends are re-centred here.
		if(cnt >= MaxItem)
		{
			return;
		}

		Vector3 position = new Vector3(0f, 110f, -1f);
		// The row is centred on x = 0 with 120 units between items: two friends sit at -60 and 60,
		// three at -120, 0 and 120.
		switch(cnt)
		{
			case 1:
				position.x = 0f;
				break;
			case 2:
				position.x = -60f;
				break;
			case 3:
				position.x = -120f;
				break;
		}

		// cnt must not exceed frienditem.Count, which the MaxItem guard keeps to three here.
		for(int i = 0; i < cnt; i++)
		{
			frienditem[i].SetPosition(position);
			position.x += 120f;
		}
	}

	/// <summary>
	/// 유저 정보 삽입
	/// </summary>
	public void PrintMyInfo(string UserNickName, long UserScore)
	{
		// Profile rule: a profile URL wins; without one the leader skin thumbnail is shown; with
		// neither, both pictures stay hidden.
		if(string.IsNullOrEmpty(ModelManager.Instance.UserDataStorage.ProfileImageUrl) == true)
		{
			// Typical_Slot indexes SlotList directly, so it must be a valid index.
			if(string.IsNullOrEmpty(ModelManager.Instance.InventoryStorage.SlotList[ModelManager.Instance.UserDataStorage.Typical_Slot].ActorModel.skinName) == true)
			{
				userprofile.gameObject.SetActive(false);
				leaderProfile.gameObject.SetActive(false);
			}
			else
			{
				userprofile.gameObject.SetActive(false);
				leaderProfile.gameObject.SetActive(true);
				leaderProfile.mainTexture = ResourceManager.Instance.LoadThumbResource(ModelManager.Instance.InventoryStorage.SlotList[ModelManager.Instance.UserDataStorage.Typical_Slot].ActorModel.skinName);
			}
		}
		else
		{
			userprofile.gameObject.SetActive(true);
			leaderProfile.gameObject.SetActive(false);
			userprofile.SetTexture(ModelManager.Instance.UserDataStorage.ProfileImageUrl);
		}
		usernickname.text = UserNickName;
		userscore.text = UserScore.ToString();
	}

	/// <summary>
	/// 친구 정보 삽입
	/// </summary>
	public void PrintFriendInfo(FriendModel friendmodel, int cnt)
	{
		// Indices 0 to MaxItem - 1 fill an item; any higher index only updates the overflow count
		// label.
		if(cnt < MaxItem)
		{
			frienditem[cnt].SetActive(true);
			frienditem[cnt].Init(friendmodel);
		}
		else
		{
			// Every friend past the slots rewrites the same label, so the last call decides the
			// shown count.
			PrintCount(cnt);
		}
	}

	/// <summary>
	/// 남은 친구 수 정보 삽입
	/// </summary>
	public void PrintCount(int cnt)
	{

		// With MaxItem = 4 and the last index cnt = 6, 6 - 3 = 3 friends are reported as not
		// shown.
		cnt -= MaxItem - 1;	// (cnt - (maxItem - 1))명의 친구를 출력하지 못했기 때문

		friendcount.SetActive(true);

		string format = string.Format(TextManager.Instance["Boast.Count"], cnt.ToString());
		friendcountlabel.text = format;
	}

	/// <summary>
	/// 연출 시작하는 함수
	/// </summary>
	public void Animation(int cnt)
	{
		// The coroutine runs on this MonoBehaviour and stops if the object is disabled or
		// destroyed.
		StartCoroutine(AnimationCoroutine(cnt));
	}
	
	/// <summary>
	/// 연출 코루틴
	/// </summary>
	public IEnumerator AnimationCoroutine(int cnt)
	{
		// 변경되는 위치 지정
		Vector3 userlocalpos = user.transform.localPosition;
		// The target is fixed at (0, 110, 0), the row height used in SettingPosition.
		userlocalpos.x = 0f;userlocalpos.y = 110f;userlocalpos.z = 0f;

		// 베스트 친구 제외 수 대입
		boastcount.text = cnt.ToString();

		// 제외된 포인트 대입
		boastpoint.text = (cnt * 2).ToString();

		// One second passes before any fade starts.
		yield return new WaitForSeconds(1.0f);

		// 친구 카운트 연출
		if(cnt >= MaxItem)
		{
			// 4 / 1.5 is about 2.67 seconds, the same length as the friend item fades that use
			// Duration / 1.5.
			HOTween.To(friendcountsprite, 4f / 1.5f, new TweenParms().Prop("alpha", 0f));
			HOTween.To(friendcountlabel, 4f / 1.5f, new TweenParms().Prop("alpha", 0f));
		}

		// 친구 아이콘 연출
		if(cnt > 2)
		{ cnt = MaxItem; }
		// Values above 2 are raised to MaxItem, so with 3 or more friends all four items fade,
		// shown or not.
		for(int i = 0; i < cnt; i++)
		{
			frienditem[i].Animation(Duration);	
		}

		// 나의 위치 이동
		HOTween.To(user.transform, 4f / 1.5f, new TweenParms().Prop("localPosition", 
			new Vector3(userlocalpos.x, userlocalpos.y, userlocalpos.z)));

		// 4 / 1.45 is about 2.76 seconds, a little longer than the fades, so the background and
		// points appear after they finish.
		yield return new WaitForSeconds(Duration / 1.45f);

		backgroundrayout.enabled = true;
		pointcount.SetActive(true);
	}

	/// <summary>
	/// 번역 표시 전담 클래스
	/// </summary>
	[Serializable]
	private class StableLabels
	{
		[SerializeField] private UILabel2 title;
		[SerializeField] private UILabel2 boastLabel;
		[SerializeField] private UILabel2 boastPoint;
		[SerializeField] private UILabel2 boastButtonLabel;
		[SerializeField] private UILabel2 okaysButtonLabel;
		[SerializeField] private UILabel2 okaysButtonLabelJp;

		public void SetStableLabels()
		{
            // Every key must exist in the text table; the same text goes to both the okay button
            // label and its Jp variant.
            title.text = TextManager.Instance["Boast.StableLabels.MainTitle"];
			boastLabel.text = TextManager.Instance["Boast.StableLabels.BoastLabel"];
			boastPoint.text = TextManager.Instance["Boast.StableLabels.BoastPoint"];
			boastButtonLabel.text = TextManager.Instance["Boast.StableLabels.Title"];
			okaysButtonLabel.text = TextManager.Instance["Boast.StableLabels.OkaysButtonLabel"];
			okaysButtonLabelJp.text = TextManager.Instance["Boast.StableLabels.OkaysButtonLabel"];
		}
	}
}

/// <summary>
/// Friend item.
/// </summary>
[Serializable]
public class FriendItem
{
// Fields ------------------------------------------------------------

    /// <summary>
    /// 친구
    /// </summary>
    [SerializeField] private GameObject friend;

    /// <summary>
    /// 친구 프로필 (일반 유저)
    /// </summary>
    [SerializeField] private LazyTexture friendprofile;

	/// <summary>
    /// 친구 프로필 (홈런왕)
    /// </summary>
    [SerializeField] private UITexture leaderProfile;

    /// <summary>
    /// 친구 프로필 백사이드
    /// </summary>
    [SerializeField] private UISprite frienddefaultprofile;

    /// <summary>
    /// 친구 닉네임
    /// </summary>
    [SerializeField] private UILabel2 friendnickname;

    /// <summary>
    /// 친구 스코어
    /// </summary>
    [SerializeField] private UILabel2 friendscore;

    
// Properties ------------------------------------------------------------

    public UITexture LeaderProfile
    {
        get { return leaderProfile; }
    }

    public LazyTexture FriendProfile
    {
        get { return friendprofile; }
    }
    
    public UISprite FrienDefaultProfile 
    {
        get { return frienddefaultprofile; }
    }

    public UILabel2 FriendNickname
	{
		get { return friendnickname; }
	}

    public UILabel2 FriendScore
	{
		get { return friendscore; }
	}

// Methods -----------------------------------------------------------

    /// <summary>
	/// 초기화
	/// </summary>
	public void Init(FriendModel friendmodel)
	{
		// Same rule as the player's own profile: URL first, then skin thumbnail, else nothing
		// shown.
		if(string.IsNullOrEmpty(friendmodel.ProfileImageUrl) == true)
		{
			// friendmodel.Slot and its ActorModel must be set when there is no profile URL.
			if(string.IsNullOrEmpty(friendmodel.Slot.ActorModel.skinName) == true)
			{
				friendprofile.gameObject.SetActive(false);
				leaderProfile.gameObject.SetActive(false);
			}
			else
			{
				friendprofile.gameObject.SetActive(false);
				leaderProfile.gameObject.SetActive(true);
				leaderProfile.mainTexture = ResourceManager.Instance.LoadThumbResource(friendmodel.Slot.ActorModel.skinName);
			}
		}
		else
		{
			friendprofile.gameObject.SetActive(true);
			leaderProfile.gameObject.SetActive(false);
			friendprofile.SetTexture(friendmodel.ProfileImageUrl);
		}
		friendnickname.text = friendmodel.Name;
		friendscore.text = friendmodel.Score.ToString();
	}

	/// <summary>
	/// 친구 연출
	/// </summary>
	public void Animation(float duration)
	{
		// Every visible part fades to zero over the same time, so the item disappears as one.
		HOTween.To(FrienDefaultProfile, duration / 1.5f, new TweenParms().Prop("alpha", 0f));
		HOTween.To(LeaderProfile, duration / 1.5f, new TweenParms().Prop("alpha", 0f));
		// The inner texture is faded because the LazyTexture itself is not passed to the tween.
		HOTween.To(FriendProfile.UITexture, duration / 1.5f, new TweenParms().Prop("alpha", 0f));
		HOTween.To(FriendNickname, duration / 1.5f, new TweenParms().Prop("alpha", 0f));
		HOTween.To(FriendScore, duration / 1.5f, new TweenParms().Prop("alpha", 0f));
	}

	/// <summary>
	/// 위치를 변경하는 함수
	/// </summary>
	public void SetPosition(Vector3 newposition)
	{
		friend.transform.localPosition = newposition;
	}

	/// <summary>
	/// 콘텐츠 허용 여부
	/// </summary>
	public void SetActive(bool setting)
	{
		// Toggles the whole item root, which hides the picture, name and score together.
		friend.SetActive(setting);
	}
}
}
