/*
 * When the out-game scene is loaded, drops cached API calls and entity popups, returns the bottom
 * bar to the main menu if one is found, then opens and focuses the login page.
 */
using UnityEngine;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

public class PauseTimeChecker : MonoBehaviour {
	public void OnPauseTimeOver()
	{
		// 쌓인 api 삭제
		if(SceneLoadManager.Instance.IsOutGameLoaded == true)
		{
			ApiManager.Instance.Cache.Clear();
			GUIController.Instance.CloseEntityAllPopups();

			var _pageRoot = GameObject.Find ("UI Root (2D)");
			if(_pageRoot != null)
			{
				var _comp = _pageRoot.transform.GetComponentInChildren<BottomBarView>();
				if(_comp != null)
				{
					_comp.ToMainMenu();
				}
			}
			GUIController.Instance.OpenEntityPage("Page/Login/LoginPanel");
			GUIController.Instance.IsFocusing = GUIController.FocusTo.Login;
		}
	}
}
