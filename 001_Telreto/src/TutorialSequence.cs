using UnityEngine;

using System;
using Telreto.FxR;

///<summary>
/// 튜토리얼 시퀀스 스크립트.
/// 튜토리얼 시퀀스는 대화,가이드,서버호출대기의 기능을 수행할 수 있다.
/// </summary>
public class TutorialSequence : MonoBehaviour
{
    /// <summary>
    /// 튜토리얼 시퀀스 번호.
    /// 튜토리얼 시퀀스 연관 날릴 때 이 시퀀스 번호에 맞게 시퀀스를 날려줘야 함.
    /// 실제 시퀀스 번호는 튜토리얼 아이디에 붙은 시퀀스 번호로 std 될 것.
    /// </summary>
    public int SequenceNum;

    /// <summary>
    /// 시퀀스 종류에 따른 튜토리얼 시퀀스 재생 방식이 달라진다.
    /// DIALOG_ONLY 와 DIALOG_GUIDE 둘 다 대화 텍스트를 보여준다. 대화 상자를 옆으로 끌 수 있으며 시스템 캐릭터는 번호에 따라 좌우에 위치시킬 수 있다.
    /// DIALOG_GUIDE는 실제 게임 UI 및 게임 상단의 가이드 오브젝트를 붙여줄 수 있으며, '어서 보기' 버튼이 별도로 표시된다. 어서 보기 버튼은 시퀀스 실행에 사용하거나 타겟 오브젝트에 이벤트를 발생시킬 수 있다.
    /// WAITING은 대화는 보여주지 않으나 대기중임을 인지할 수 있도록 Spinner가 로딩이펙트가 뜨며 뒷화면이 가려진다.(이 시퀀스는 Quit 버튼이 표시되리라 생각된다.)
    /// 이 웨이팅은 API 캐쉬 체크를 통해 진행하며 타임아웃이 없으니 API 실패 케이스 발생할 수 있는 모든 상황에 대해 체크해야 함.
    /// 웨이팅 저장문자열과 웨이팅 시퀀스에 적힌 문자열이 같으면 서버의 응답 값을 갱신한 것으로 간주하여 다음 시퀀스로 넘어감.
    /// </summary>
    [SerializeField]
    private SequenceType type = SequenceType.DIALOG_ONLY;
    public SequenceType Type
    {
        get
        {
            return type;
        }
    }

    /// <summary>
    /// 튜토리얼 UI 표시 이펙트 타입. 
    /// 좌,중앙,우 적용시 시스템 캐릭터 이미지와 방향도 수정됨.
    /// </summary>
    [SerializeField]
    private TooltipView.PositionType positionType;
    public TooltipView.PositionType PositionType
    {
        get
        {
            return positionType;
        }
    }

    /// <summary>
    /// 가이드 타입에서만 사용할 수 있는 전용 시퀀스.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private GuideSequence guide;
    public GuideSequence Guide
    {
        get
        {
            return guide;
        }
    }

    /// <summary>
    /// 대화 타입에만 사용할 수 있는 대화 시퀀스.
    /// 어떤 시퀀스 타입이라도 대화 시퀀스 데이터는 사용할 수 있다. 
    /// </summary>
    [SerializeField]
    private DialogSequence dialog = new DialogSequence();
    public DialogSequence Dialog
    {
        get
        {
            return dialog;
        }
    }

    /// <summary>
    /// 대기 타입에만 사용할 수 있는 API 전용 시퀀스.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private WaitingSequence waiting;
    public WaitingSequence Waiting
    {
        get
        {
            return waiting;
        }
    }

    /// <summary>
    /// 오버레이 팝업에만 사용할 수 있는 오버레이 전용 시퀀스.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private OverlaySequence overlay;
    public OverlaySequence Overlay
    {
        get
        {
            return overlay;
        }
    }

    public bool IsShowGuideInInspector
    {
        get
        {
            return type == SequenceType.DIALOG_GUIDE;
        }
    }

    public bool IsShowWaitingInInspector
    {
        get
        {
            return type == SequenceType.WAITING;
        }
    }

    public bool IsShowOverlayInInspector
    {
        get
        {
            return type == SequenceType.OVERLAY;
        }
    }

    //
    // Public 메소드.
    //

    /// <summary>
    /// duration 만큼 시간이 지나면 자동으로 이 시퀀스를 넘길 수 있는지 확인한다.
    /// </summary>
    public bool IsAutoSkipDuration(float passedTime)
    {
        // Any duration of 0.01 or less counts as having no duration.
        if (dialog.duration <= 0.01F)
        {
            return false;
        }

        // Returns true once passedTime has reached the duration. For example, with a duration
        // of 3, a passedTime of 2 gives false and a passedTime of 4 gives true.
        if(passedTime < dialog.duration)
        {
            return false;
        }

        return true;
    }

    //
    // 타입 정의.
    //
    
    /// <summary>
    /// 시퀀스 타입.
    /// </summary>
    public enum SequenceType
    {
        /// <summary>
        /// Any value that is not WAITING or OVERLAY is played as a tooltip. Only DIALOG_GUIDE asks
        /// for confirmation before a skip.
        /// </summary>
        DIALOG_ONLY = 0,    // 대화만 표시해줌.
        DIALOG_GUIDE,       // 게임 화면 가이드 표시해줌.
        WAITING,    // 대화 표시 안해주고 API 대기함.
        OVERLAY, // 오버레이 팝업 보여줌.
    }

    /// <summary>
    /// 대화 시퀀스 구조체.
    /// </summary>
    [Serializable]
    public class DialogSequence
    {
        /// <summary>
        /// 시스템 캐릭터 스킨 이름.
        /// </summary>
        [SerializeField]
        public string potrait;

        /// <summary>
        /// 텍스트 키.
        /// </summary>
        [SerializeField]
        public string textKey;

        /// <summary>
        /// 딜레이 시간.
        /// 시퀀스가 시작되 이 딜레이 시간만큼 텀을 둔 후에 표시된다.
        /// 예상하기로는 양 옆의 시스템 캐릭터에서 대사가 연속적으로 일어날 때 딜레이감을 줄 수 있지 않을까 생각됨.
        /// </summary>
        [SerializeField]
        public float delay;

        /// <summary>
        /// 최소 플레이 간격.
        /// 이 만큼의 시간은 스킵할 수 없다.
        /// </summary>
        [SerializeField]
        public float duration;

        /// <summary>
        /// 대화 텍스트 우측 화살표 버튼을 누르면 대화는 넘어가나 좌측 시스템 캐릭터는 무반응. 이 땐 우측 캐릭터 화살표 버튼을 사용한다.
        /// </summary>
        [SerializeField]
        public bool skippable;
    }

    /// <summary>
    /// 가이드 시퀀스 구조체.
    /// </summary>
    [Serializable]
    public class GuideSequence
    {
        /// <summary>
        /// 가이드 타겟 오브젝트 이름.
        /// 이 이름을 가진 오브젝트에 가이드 시퀀스에 대한 메타 이벤트가 붙는다.
        /// 플로팅 위치는 데이터 확장 방식에 따라 변경될 수 있을 것 같음.
        /// </summary>
        [SerializeField]
        public string targetName;

        /// <summary>
        /// 어서 보기를 눌렀을 때 발동할 동작 이름.
        /// 이 이름이 없는 시퀀스는 어서 보기 버튼 자리에 넘어감 버튼이 노출된다.
        /// 이 이름은 타겟 오브젝트에 붙는 이벤트 이름으로 처리되며, 타겟 오브젝트의 onClick 메서드를 찾아보면 이 이름을 이벤트 이름으로 가진 함수를 쉽게 연결해서 볼 수 있다.
        /// </summary>
        [SerializeField]
        public string actionName;

        /// <summary>
        /// 표시할 표시선 방향.
        /// 실제 타겟 대상 오브젝트 쪽을 가리키는 방향으로 화살표 모박이 바뀐다.
        /// </summary>
        [SerializeField]
        public string direction;

        /// <summary>
        /// 화살표 오프셋.
        /// 위치를 보정해줄 오프셋 값을 specific하게 넣어줄 수 있다. 화살표 몸통 및 머리의 위치도 조정 가능함.
        /// </summary>
        [SerializeField]
        public Vector2 offset;
    }

    /// <summary>
    /// 대기 시퀀스(API) 구조체.
    /// </summary>
    [Serializable]
    public class WaitingSequence
    {
        /// <summary>
        /// API 대기 시퀀스의 웨이팅 이름.
        /// 서버로부터 수신받은 문자열 결과값을 인지하고 기다리는 키워드이다. 이 이름이 일치하다면 다음 시퀀스로 넘어간다.
        /// 서버 응답에러 및 타임아웃 그외에 응답 없는 상황에 대비를 잘 해놓아야 함.
        /// </summary>
        [SerializeField]
        public string resultName;

        /// <summary>
        /// API 캐쉬체크 웨이팅 플래그.
        /// resultName 와 동일한 이름의 문자열을 API 캐쉬에서 한 번 더 체크한다.
        /// 원래 Waiting Sequence는 캐쉬 체크까지 2번 한다. 이 스크립트 긁어와서 새로 짜시는 분은 개인사정에 맞게 캐쉬 체킹 여부를 결정하시길...
        /// </summary>
        [SerializeField]
        public bool cacheCheck;
    }
    
    /// <summary>
    /// 오버레이 팝업 시퀀스.
    /// </summary>
    [Serializable]
    public class OverlaySequence
    {
        [SerializeField]
        public Texture overlayImage;
        [SerializeField]
        public GameObject overlayPrefab;
    }
}
