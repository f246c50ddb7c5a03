/*
 * Nickname change popup. Submitting validates the typed nickname. A valid one shows a loading
 * popup, requests the nickname refresh and forces the global ranking to reset. An invalid one
 * shows an alert with the validation error message.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class ChangeNickPopupController : PopupController
	{
		[SerializeField]
		private UIInput2 nickNameInput;

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	
		private void OnSubmitChangedNickButton()
		{
			string newNickName = nickNameInput.text;

			string errorMessage;
			if(ModelManager.Instance.UserDataStorage.IsValidNickname(newNickName, out errorMessage))
			{
				PopupUtil.ShowLoadingPopupTextKey("ChangeNick.Loading");
				ModelManager.Instance.UserDataStorage.RefreshNickname(newNickName);
				ModelManager.Instance.GlobalRankingStorage.ForceToResetRanking();
			}
			else
			{
				PopupUtil.ShowAlertPopup(TextManager.Instance["Login.NicknameFailed.Title"], errorMessage, null);
			}
		}
	}
}
