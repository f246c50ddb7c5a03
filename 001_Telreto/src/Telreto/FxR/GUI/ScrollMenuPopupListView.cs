namespace Telreto.FxR.GUI
{
using UnityEngine;

/// <summary>
/// 스크롤 메뉴 리스트 뷰
/// </summary>
public class ScrollMenuPopupListView : ViewBase
{
    // Methods -----------------------------------------------------------
    public override void Init()
    {
        // No setup of its own beyond the base view.
        base.Init();
    }
}
}
