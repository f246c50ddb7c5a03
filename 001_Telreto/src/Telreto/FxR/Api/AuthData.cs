using System;

namespace Telreto.FxR.Api
{
	/// <summary>
	/// The user's server credentials, sent as "auth" {id, token} with every API request.
	/// </summary>
	[Serializable]
	public class AuthData
	{
		public string Id;
		public string Token;
	}
}
