/*
 * Popup view that runs the base popup setup, then fills its inherited title label with the
 * localized scroll menu title text.
 */
namespace Telreto.FxR.GUI
{
using UnityEngine;

/// <summary>
/// 스크롤 메뉴 팝업 뷰
/// </summary>
public class ScrollMenuPopupView : PopupView
{
    // Methods -----------------------------------------------------------
    public override void Init()
    {
        base.Init();
        titleLabel.text = TextManager.Instance["ScrollMenu.StableLabels.Title"];
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
}
