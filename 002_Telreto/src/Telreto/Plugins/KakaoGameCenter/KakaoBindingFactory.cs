using UnityEngine;

namespace Telreto.Plugins.KakaoGameCenter
{
	// 현재 씬에 있는 KakaoBinding 를 반환한다.
	// Editor 는 Mock 모듈을 사용한다.
	public class KakaoBindingFactory
	{
		/// <summary>
		/// Looks for a scene object named KakaoEditorBinding; without one, an Android device gets
		/// the native binding, and any other platform null, so Kakao.Init then fails.
		/// </summary>
		public static IKakaoBinding GetKakaoBinding ()
		{
			IKakaoBinding binding = null;
			
			// EditorBinding
			var obj = GameObject.Find(EditorBinding.LookupName);
			if( obj != null ){
				binding = obj.GetComponent<EditorBinding>();
			} else if( Application.platform == RuntimePlatform.Android ){
				binding = new AndroidBinding();
			}

			return binding;
		}
	}
}
