namespace Telreto.Plugins.KakaoGameCenter
{
	/// <summary>
	/// Platform side of Kakao (EditorBinding, AndroidBinding). Each call with a delegateId answers
	/// later through Kakao's response handlers with the same id.
	/// </summary>
	public interface IKakaoBinding
	{
		string AccessToken { get; }
		string RefreshToken { get; }
		string OldUser { get; }
		bool HasToken { get; }
		bool IsGuestLoggedOn { get; }
		string GetPushToken { get; }
		bool IsPushAlert { get; }

		void Init(string clientId, string clientSecret, string redirectUrl, string accessToken, string refreshToken);
		void Login(long delegateId);
		void GuestLogin(long delegateId);
		void Logout(long delegateId);
		void Unregister(long delegateId);
		void LocalUser(long delegateId);
		void Friends(long delegateId);
		void SendMessage(string receiverId, string chatTokenId, string message, string executeUrl, long delegateId);
		void ClearRegisteration();
		void RegisterPush(string token, long delegateId);
		void SetPushAlert(bool pushAlert, long delegateId);
		void GetPushInfo(long delegateId);
		void SendPush(string id, string message, long delegateId);
	}
}
