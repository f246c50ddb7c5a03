namespace Telreto.FxR.GUI {
	using UnityEngine;
	
	/// <summary>
	/// 모드 선택 팝업 컨트롤러 <br />
	/// 일반 / 지옥 모드를 선택하는 뷰로 가기 전 일반 / 지옥 모드 랭킹을 보여준다.
	/// </summary>
	public class ModeSelectPopupController : PopupController
	{
		private ModeSelectPopupView selectPopupView;
		
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			
			// The view may be a different type, in which case nothing below runs and no rankings
			// are shown.
			selectPopupView = this.view as ModeSelectPopupView;
			
			if(selectPopupView != null)
			{
				GlobalRankingStorage globalStorage = ModelManager.Instance.GlobalRankingStorage;
				HellRankingStorage hellStorage = ModelManager.Instance.HellRankingStorage;
				UserDataStorage userStorage = ModelManager.Instance.UserDataStorage;
				
				selectPopupView.SetNormalScoreInfo(
					globalStorage.UserLeagueGrade.ToString(),
					globalStorage.UserLeagueSubgrade.ToString(),
					globalStorage.UserLeagueRanking,
					userStorage.Score
				);
				selectPopupView.SetHellScoreInfo(
					hellStorage.UserLeagueGrade.ToString(),
					hellStorage.UserLeagueSubgrade.ToString(),
					hellStorage.UserLeagueRanking,
					userStorage.HellScore
				);
				
				// The view takes a locked flag, so the open state is negated here.
				selectPopupView.SetHellLocked( ! ModelManager.Instance.AdventureLevelStorage.CurHellModeOpen );
			}
		}
		
		protected override void OnDestroy() {
			base.OnDestroy();
		}
		
		/// <summary>
		/// 노멀 모드 선택 시 호출되는 메소드 <br />
		/// 상점 / 인벤토리 정보가 갱신된 후 파티 준비 팝업을 연다.
		/// </summary>
		public void OnNormalModePressed()
		{
			// The ready popup opens only from this callback, after the item shop info has loaded;
			// if loading never calls back, no popup opens.
			PageInfoUtil.LoadShopInfo("item",
			delegate ()
			{
				// Closes this popup before the ready popup opens so the two are not stacked.
				GUIController.Instance.CloseEntityPopupExceptTooltip();
				PopupEntityMetaData data = new PopupEntityMetaData();
				data.Title = TextManager.Instance["GamePlay.StableLabels.Title"];
				// The ready popup reads both flags; normal mode is the case where both are false.
				data["is_blitz_mode"] = false;
				data["is_hell_mode"] = false;
				
				GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", data);
			});
		}
		
		/// <summary>
		/// 지옥 모드 선택 시 호출되는 메소드 <br />
		/// 상점 / 인벤토리 정보가 갱신된 후 파티 준비 팝업을 연다.
		/// </summary>
		public void OnHellModePressed()
		{
			PageInfoUtil.LoadShopInfo("item",
			delegate ()
			{
				GUIController.Instance.CloseEntityPopupExceptTooltip();
				PopupEntityMetaData data = new PopupEntityMetaData();
				data.Title = TextManager.Instance["GamePlay.StableLabels.Title"];
				data["is_blitz_mode"] = false;
				// Hell mode sets only the hell flag; blitz is kept false so the two modes never
				// combine.
				data["is_hell_mode"] = true;
				
				GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", data);
			});
		}
		
		/// <summary>
		/// 블리츠 모드 선택 시 호출되는 메소드 <br />
		/// 상점 / 인벤토리 정보가 갱신된 후 파티 준비 팝업을 연다.
		/// </summary>
		public void OnBlitzModePressed()
		{
			PageInfoUtil.LoadShopInfo("item",
			delegate ()
			{
				GUIController.Instance.CloseEntityPopupExceptTooltip();
				PopupEntityMetaData data = new PopupEntityMetaData();
				data.Title = TextManager.Instance["GamePlay.StableLabels.Title"];
				// Blitz mode sets only the blitz flag.
				data["is_blitz_mode"] = true;
				data["is_hell_mode"] = false;
				
				GUIController.Instance.OpenEntityPopup("Popup/ReadyPopup/ReadyPopupPanel", data);
			});
		}
	}
}
