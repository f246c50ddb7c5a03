namespace Telreto.FxR.GUI
{
using UnityEngine;

/// <summary>
/// 탭 버튼 View
/// </summary>
public class TabButtonView : ViewBase
{
    // Fields ------------------------------------------------------------

    /// <summary>
    /// 탭 버튼 배경 sprite
    /// </summary>
    [SerializeField] private UISlicedSprite background;

    /// <summary>
    /// This cover sprite is never touched by this class.
    /// </summary>
    [SerializeField] private UISlicedSprite img_cover;

    /// <summary>
    /// 탭 버튼 명칭 표시 라벨
    /// </summary>
    [SerializeField] private UILabel2 tabname;

    /// <summary>
    /// 활성화 라벨 색상
    /// </summary>
    [SerializeField] private Color activeLabel;

    /// <summary>
    /// 비활성화 라벨 색상
    /// </summary>
    [SerializeField] private Color inactiveLabel;

    /// <summary>
    /// 활성화 sprite 이름
    /// </summary>
    [SerializeField] private string activeSprite;

    /// <summary>
    /// 비활성화 sprite 이름
    /// </summary>
    [SerializeField] private string inactiveSprite;

    // TypeDefinitions ---------------------------------------------------
    public enum DepthType
    {
        /// <summary>
        /// The active tab is drawn at depth 10, above inactive tabs at 8, so overlapping edges
        /// favour the selected tab.
        /// </summary>
        Enabled = 10,
        Disabled = 8,
    }

    // Methods -----------------------------------------------------------
    public override void Init()
    {
        base.Init();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 탭 버튼의 enable 여부
    /// </summary>
    /// <param name="enable">활성화할지 여부</param>
    public void Enabled(bool enable)
    {
        // The sprite, depth and label colour change together, and all come from inspector values.
        if (enable)
        {
            background.spriteName = activeSprite;
            background.depth = (int)DepthType.Enabled;
            tabname.color = activeLabel;
            
        }
        else
        {
            background.spriteName = inactiveSprite;
            background.depth = (int)DepthType.Disabled;
            tabname.color = inactiveLabel;
        }
    }
}
}
