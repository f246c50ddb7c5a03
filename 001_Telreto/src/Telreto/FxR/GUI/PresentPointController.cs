/*
 * Popup that hosts one sub-panel at a time under subpanelParent. Init builds the Start panel, and
 * ChangePresentPointPanel swaps it by destroying the current panel immediately and instantiating
 * the requested prefab.
 */
namespace Telreto.FxR.GUI
{
	using UnityEngine;
	
	public class PresentPointController : PopupController
	{
		public enum PanelType
		{
			Start,
			Gotcha
		}
		
		[SerializeField] private Transform subpanelParent;
		[SerializeField] private Transform startPanel;
		[SerializeField] private Transform gotchaPanel;
		
		private Transform thisPanel;
		
		public void Start(){
			StatisticsManager.Instance.LogEvent("open_presentpoint");
		}
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			thisPanel = MakePresentPointPanel(PanelType.Start);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		private Transform MakePresentPointPanel(PanelType type)
		{
			Transform panel = null;
			switch(type)
			{
			case PanelType.Start:
				panel = this.startPanel;
				break;
			case PanelType.Gotcha:
				panel = this.gotchaPanel;
				break;
			}
			
			// Setting parent keeps the world transform, so local scale and position are reset to
			// put the copy at the parent's origin at unit scale.
			Transform panelObject = GameObject.Instantiate(panel) as Transform;
			panelObject.parent = this.subpanelParent;
			panelObject.transform.localScale = new Vector3(1f, 1f, 1f);
			panelObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			// Only the first ControllerBase found, the panel root included, is initialized, and it
			// gets null metadata.
			ControllerBase initTarget = panelObject.GetComponentInChildren<ControllerBase>();
			if(initTarget != null)
			{
				initTarget.Init(null);
			}
			return panelObject;
		}
		
		public Transform ChangePresentPointPanel(PanelType type)
		{
			// DestroyImmediate removes the old panel at once rather than at the end of the frame.
			DestroyImmediate(thisPanel.gameObject);
			thisPanel = MakePresentPointPanel(type);
			return thisPanel;
		}
	}
}
