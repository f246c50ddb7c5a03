/*
 * Runs the present-point gacha: the player taps one treasure box, the server picks the reward, and
 * the boxes open in a timed sequence before a result popup appears. OnBoxPressed records the
 * tapped box and calls the "present_point_gotcha" API. The success handler parses the award list,
 * opens the tapped box with the chosen award, records quest progress and statistics, and starts
 * OpenOtherTreasures, which reveals the other awards and then starts OpenResultPopup. That last
 * step opens the result popup and closes the whole present-point popup through the
 * PresentPointController found at Init.
 */
namespace Telreto.FxR.GUI
{
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Telreto.FxR.Api;
	
	public class PresentGotchaController : ControllerBase
	{
		/// <summary>
		/// One parsed award; "amount" must be a boxed double and is truncated to int, and an
		/// unknown type string becomes AwardTypeEnum.None.
		/// </summary>
		private class RewardInfo
		{
			private AwardTypeEnum type;
			private int amount;
			
			public RewardInfo(Hashtable item)
			{
				this.type = EnumParser.Parse<AwardTypeEnum>(item["type"] as string, AwardTypeEnum.None);
				this.amount = (int)((double)item["amount"]);
			}
			
			public AwardTypeEnum Type
			{
				get { return this.type; }
			}
			
			public int Amount
			{
				get { return this.amount; }
			}
		}
		
		private PresentPointController parentController;
		private PresentGotchaView presentGotchaView;
		
		private int selectedBox;
		
		/// <summary>
		/// Delays in seconds before the other boxes open and before the result popup opens.
		/// </summary>
		[SerializeField] private float waitTimeOpenOtherTreasureBoxes;
		[SerializeField] private float waitTimeOpenResultPopup;
		
		/// <summary>
		/// Resource path of the popup that shows the result.
		/// </summary>
		[SerializeField] private string presentGotchaResultPopup;
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			presentGotchaView = view as PresentGotchaView;
			
			// Parent Controller referencing
			parentController = this.transform.root.GetComponentInChildren<PresentPointController>();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		#region Gotcha Execute
		
		public void OnBoxPressed(GameObject sender)
		{
			// The box's NumberTag gives its index, later used as a box position in
			// OpenOtherTreasures.
			selectedBox = sender.GetComponent<NumberTag>().IntTag;
			// Colliders go off so no second box can be tapped while the request is pending.
			presentGotchaView.DisableAllBoxCollider();
			
			// Request Loading.. popup
			PopupUtil.ShowLoadingOverlayPopupTextKey("PresentPoint.PresentGotchaLoading");
			
			ApiManager.Instance.CallApi("present_point_gotcha", null,
				new ApiManager.OnResponse(OnPresentPointGotchaSucceed),
				delegate (int code, string message, Hashtable param)
				{
					// On failure the loading overlay is closed before the error is handled; the
					// boxes stay disabled.
					GUIController.Instance.CloseEntityAllOverlayPanels();
					ErrorHandleUtil.HandleApiError(code, message);
				}
			);
		}
		
		private void OnPresentPointGotchaSucceed(Hashtable hashtable)
		{
			// Close Loading Overlay
			GUIController.Instance.CloseEntityAllOverlayPanels();
			
			//Parse Data
			Hashtable presentGotchaInfo = hashtable["present_gotcha"] as Hashtable;
			
			ArrayList awards = presentGotchaInfo["awards"] as ArrayList;
			// idx is the position in awards of the reward the player receives, chosen by the
			// server.
			int selectedItem = (int)((double)presentGotchaInfo["idx"]);
			
			List<RewardInfo> rewards = new List<RewardInfo>();
			
			foreach (var award in awards)
			{
				rewards.Add( new RewardInfo(award as Hashtable));
			}
			
			// Open selected box
			presentGotchaView.OpenTreasure(selectedBox, rewards[selectedItem].Type,
				rewards[selectedItem].Amount, true);
			
			if(ModelManager.Instance.QuestStorage != null)
			{
				// Each gacha adds "1" toward the Present_gotcha quest objective.
				ModelManager.Instance.QuestStorage.StoreQuestObject(
				QuestObjectiveType.Present_gotcha, "1"
				);
			}
			
			StatisticsManager.Instance.LogEventWithParameters("raw_present_gotcha", new Dictionary<string,string>() 
												{{"present_point",ModelManager.Instance.UserDataStorage.AllPresent_point.ToString()},
												{"received_"+rewards[selectedItem].Type.ToString().ToLower(),rewards[selectedItem].Amount.ToString()},});
			
			StatisticsManager.Instance.LogEventWithParameters("present_gotcha", StatisticsInfoHelper.DictionaryFactory(
				StatisticsInfoHelper.GetRangedSet("present_point",ModelManager.Instance.UserDataStorage.AllPresent_point),
				StatisticsInfoHelper.GetRangedSet("received_"+rewards[selectedItem].Type.ToString().ToLower(),rewards[selectedItem].Amount)));
			
			// coroutine - 1. Open another selected box
			StartCoroutine(OpenOtherTreasures(selectedBox, selectedItem, rewards));
		}
		
		/// <summary>
		/// Example with three awards, tapped box 1 and selectedIdx 0: box 0 skips award 0 and gets
		/// award 1, then box 2 gets award 2. count steps past selectedIdx once, so each award not
		/// chosen lands on one other box; this expects as many boxes as awards.
		/// </summary>
		private IEnumerator OpenOtherTreasures(int selectedBox, int selectedIdx, List<RewardInfo> rewards)
		{
			int count = 0;
			//Disable close box
			for(int i = 0; i < rewards.Count; i++)
			{
				// Every box but the tapped one is disabled at once, before the wait.
				if(i != selectedBox)
				{
					presentGotchaView.DisableTreasure(i);
				}
			}
			
			yield return new WaitForSeconds(waitTimeOpenOtherTreasureBoxes);
			
			// Open another boxes
			count = 0;
			for(int i = 0; i < rewards.Count; i++)
			{
				if(i != selectedBox)
				{
					if(count == selectedIdx)
					{
						count++;
					}
					
					presentGotchaView.OpenTreasure(i, rewards[count].Type, rewards[count].Amount, false);
					count++;
				}
			}
			
			// The popup shows the chosen award, not the last one revealed.
			StartCoroutine(OpenResultPopup(rewards[selectedIdx].Amount, rewards[selectedIdx].Type));
		}
		
		private IEnumerator OpenResultPopup(int amount, AwardTypeEnum type)
		{
			yield return new WaitForSeconds(waitTimeOpenResultPopup);
			
			// The title joins award name, amount, unit word and the gacha text; "award_type" is
			// read back by PresentGotchaResultController. The parent popup is closed after this
			// one opens.
			GUIController.Instance.OpenEntityPopup(presentGotchaResultPopup, new PopupEntityMetaData()
			{
				{ "title", string.Format("{0} {1}{2} {3}", EnumToText.AwardTypeToString(type),
				amount.ToString(), EnumToText.EaTypeToString(type), TextManager.Instance["PresentPoint.Gotcha"]) },
				{ "award_type", type.ToString() }
			});
			
			// 가챠 팝업 자체 닫기
			GUIController.Instance.CloseEntityPopup(parentController.transform.parent.gameObject);
		}
		#endregion Gotcha Execute
	}
}
