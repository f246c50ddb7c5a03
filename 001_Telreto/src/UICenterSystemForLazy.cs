/*
 * Snaps a scrolling lazy list to the cell nearest the clip center once a drag ends. The first
 * Recenter finds the draggable panel among the parents and the list on this object, then hooks
 * OnDragFinished into the panel and both scroll bars so every finished drag recenters again.
 * Recenter turns the clip position, adjusted for momentum, into an index; SetCenter springs the
 * panel to UIListLazy.TargetPos, while TeleportSetCenter jumps there first. SetCenter and
 * TeleportSetCenter use the references that Recenter caches, and OnEnable fills them.
 */
using UnityEngine;

public class UICenterSystemForLazy : MonoBehaviour
{
	#region variables ////////////////////////////////////////////////////////
	
	/// <summary>
	/// Called when the animation completes
	/// </summary>
	public SpringPanel.OnFinished onFinished = null;
	
	UIDraggablePanelForLazy _draggablePanel = null;
	
	[SerializeField]
	UIListLazy _uiList = null;
	
	[SerializeField]
	int _centeredIdx = 0;

	#endregion ///////////////////////////////////////////////////////////////

	#region properties ///////////////////////////////////////////////////////
	
	public int CenteredIdx
	{
		get
		{
			return _centeredIdx;
		}
	}
	#endregion ///////////////////////////////////////////////////////////////

	#region funcitons ////////////////////////////////////////////////////////
	
	void OnEnable()
	{
		Recenter();
	}
	
	void OnDragFinished()
	{
		if(enabled)
		{
			Recenter();
		}
	}
	
	/// <summary>
	/// Recenter table view on the closest cell.
	/// </summary>
	public void Recenter ()
	{
		// Lookup and hook-up run only once, while the panel is uncached; a missing panel disables
		// the component so later calls stop here.
		if (_draggablePanel == null)
		{
			_draggablePanel = NGUITools.FindInParents<UIDraggablePanelForLazy>(gameObject);
			if (_draggablePanel == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			
			_draggablePanel.onDragFinished = OnDragFinished;
			if (_draggablePanel.horizontalScrollBar != null) _draggablePanel.horizontalScrollBar.onDragFinished = OnDragFinished;
			if (_draggablePanel.verticalScrollBar != null) _draggablePanel.verticalScrollBar.onDragFinished = OnDragFinished;
		}
		
		if (_draggablePanel.panel == null) return;
		
		if(_uiList == null)
		{
			_uiList = GetComponent<UIListLazy>();
			if(_uiList == null)
			{
				Debug.LogWarning("not UIListLazy");
				enabled = false;
				return;
			}
		}
		
		var panelClipRange = _draggablePanel.panel.clipRange;
		
		var cellSize = _uiList.CellSize;
		
		var itemCount = _uiList.ItemCount;
		
		// Momentum is scaled and subtracted from the clip center to estimate where the drag would
		// have stopped, then cleared so the panel stops drifting while the spring runs.
		var panelMomentum = _draggablePanel.currentMomentum * (_draggablePanel.momentumAmount * 100f);
		_draggablePanel.currentMomentum = Vector3.zero;
		
		int idx = 0;
		if(_uiList.Arrangement == UIListLazy.ArrangementEnum.Horizontal)
		{
			float pos = panelClipRange.x - panelMomentum.x;
			// Adding 0.5 before the int cast rounds to the nearest cell; with cellSize.x 100 and
			// pos 250, (250 - 50) / 100 + 0.5 = 2.5 gives index 2.
			idx = (int)((pos - cellSize.x / 2f) / cellSize.x + 0.5f);
		}
		else
		{
			float pos = panelClipRange.y - panelMomentum.y;
			// Vertical lists count index 0 from the top, so the cell count is subtracted from
			// itemCount; with 10 items, cellSize.y 100 and pos 250, (300 / 100 + 0.5) truncates to
			// 3 and idx becomes 7.
			idx = itemCount - (int)((pos + cellSize.y / 2f) / cellSize.y + 0.5f);
		}
		
		// With an empty list the clamp gives -1, which SetCenter rejects, so nothing moves.
		idx = Mathf.Max(idx, 0);
		idx = Mathf.Min(idx, itemCount - 1);
		
		SetCenter(idx);
	}
	
	public void SetCenter(int idx)
	{
		if(0 <= idx && idx < _uiList.ItemCount) //check index
		{
			_centeredIdx = idx;
			
			var pos = _uiList.TargetPos(idx, UIListLazy.Alignment.Center);
			SpringPanel.Begin(_draggablePanel.gameObject, pos, 8f).onFinished= onFinished;
		}
	}
	
	/// <summary>
	/// Moves the panel at once and shifts the clip range by the opposite delta, which keeps the
	/// visible window fixed on screen; the SetCenter call then has no distance to spring but still
	/// attaches onFinished.
	/// </summary>
	public void TeleportSetCenter(int idx)
	{
		if(0 <= idx && idx < _uiList.ItemCount) //check index
		{
			_centeredIdx = idx;
			var beforePos = _draggablePanel.transform.localPosition;
			
			var pos = _uiList.TargetPos(idx, UIListLazy.Alignment.Center);
			_draggablePanel.transform.localPosition = pos;
			var deltaPos = pos - beforePos;
			
			Vector4 range = _draggablePanel.panel.clipRange;
			range.x -= deltaPos.x;
			range.y -= deltaPos.y;
			_draggablePanel.panel.clipRange = range;
			
			SetCenter(idx);
		}
	}
	#endregion ///////////////////////////////////////////////////////////////
}
