/*
 * Shows one scroll menu entry whose label text callers set to a menu title after base
 * initialization.
 */
namespace Telreto.FxR.GUI
{
using UnityEngine;

/// <summary>
/// 스크롤 메뉴 리스트 아이템 뷰
/// </summary>
public class ScrollMenuPopupListItemView : ViewBase
{
    // Fields ------------------------------------------------------------
    [SerializeField] private UILabel2 mennuTitle;
    
    // Methods -----------------------------------------------------------
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Writes the given title to the label as is, replacing any earlier text.
    /// </summary>
    public void SetItemMenuName(string title)
    {
        this.mennuTitle.text = title;
    }
}
}
