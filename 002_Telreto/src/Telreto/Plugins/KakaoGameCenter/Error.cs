using System.Collections;

namespace Telreto.Plugins.KakaoGameCenter
{
	public class Error
	{
		#region kakao.h Error enum

		/// <summary>
		/// Positive values are client-side errors and negative values are server codes. 9 is not
		/// defined.
		/// </summary>
		public enum ErrorCode
		{
			Unknown = 1,
			Canceled = 2,
			OperationInProgress = 3,
			/*! There is no Token to progress the request. */
			TokenNotFound = 4,
			/*! Server response could not be processed. */
			BadResponse = 5,
			/*! There is problem with device-network communication. */
			NetworkError = 6,
			/*! Error in communication with server. */
			HttpError = 7,
			NotSupportedInGuestMode = 8,
			/* 토큰 유효성 체크 시도하였으나 획득하지 못한 경우. */
			SuccessNotVerified = 10,
			/*! 액세스 토큰을 확인하지 못했거나 인증 권한이 없습니다. 관리자 설정 메뉴에서 내 애플리케이션의 Platform 설정과 번들 ID 설정이 바르게 되어 있는지 확인하세요. */
			ServerNotAuthorized = -1000,
			
			/*! 점검으로 서비스를 이용할 수 없습니다. */
			ServerUnderMaintenance = -9798,
			
			/*! 앱 사업자 이벤트가 진행되었습니다. 곧 정상화됩니다. */
			ServerUnknown = -500,
			
			/*! 미성년자는 사용할 수 없습니다. */
			ServerLowerAgeLimit = -451,
			
			/*! 지원하지 않는 grant_type를 전송한 경우, 액세스 토큰 만료기한이 지난 경우, 로그아웃한 이용자의 액세스/리프레시 토큰을 전송한 경우, 앱에서 탈퇴한 이용자의 액세스/리프레시 토큰을 전송한 경우, 동일 이용자에 대해 이미 같은 리프레시 토큰을 전송하여 새로운 액세스/리프레시 토큰을 받은 경우 등 */
			ServerInvalidGrant = -400,
			
			/*! 권한이 없는 기능입니다. */
			ServerInsufficientPermission = -100,
			/*! 받을 수 없음. */
			ServerInviteMessageBlocked = -17,
			/*! 상대방이 막음. */
			ServerMessagedBlocked = -16,
			/*! 탈퇴 한 사용자. */
			ServerUnregisterUser = -13,
			/*! 완성되지 않은 잘못된 요청을 전송한 경우 */
			ServerInvalidRequest = -12,
			/*! 휴먼 계정 사용자는 연동할 수 없음. */
			ServerDeactivatedUser = -11,
			/*! 카카오스토리에 가입하지 않은 사용자. */
			ServerNotFound = -10,

			/*! 일간 혹은 월간 쿼터 초과. */
			ServerOverMessageLimit = -30,
			/*! 앱 사용자 당 쿼터 초과 */
			ServerOverUserMessageLimit = -31,
			/*! 앱 일간 쿼터 초과 */
			ServerOverDailyMessageLimit = -32,
		}
		public int Code;
		public string Message;

		#endregion

		public Error (Hashtable error)
		{
			// MiniJSON decodes numbers as double, so this unboxes to double before narrowing to
			// int. A missing "code" throws.
			Code = (int)((double)error ["code"]);
			Message = error ["message"] as string;
		}
	}
}
