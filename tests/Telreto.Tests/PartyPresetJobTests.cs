using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// Party presets as a user runs them from the main page: the current party saved under a name (sent with
	/// store_user_data), and a preset that load_user_data answered at login loaded back (equip_all).
	/// </summary>
	public class PartyPresetJobTests
	{
		[Fact]
		public void SavingTheParty_SendsItWithStoreUserData_AndListsIt()
		{
			string output = new PlayerRun().PlayFromMainPage("click PartyPresetButton", "click SaveButton", "input TextField Tsuyoi", "click OkButton", "show");

			string call = output.Substring(output.IndexOf("api/store_user_data"));
			Assert.Contains("\"key\":\"PARTY_PRESET_INFO\"", call);
			Assert.Contains("PartyMemo\\\":\\\"Tsuyoi\\\"", call);
			Assert.Contains("PartyPresetItem(Clone)\n              PartyMemo \"Tsuyoi\"", PlayerRun.LastScreen(output));
		}

		[Fact]
		public void APresetAnsweredAtLogin_IsListed_AndLoadingItEquipsIt()
		{
			PlayerRun run = new PlayerRun();
			run.Answers["load_user_data"] = "{\"common\":{\"status\":0},\"data\":{\"user_misc_data\":\"[{\\\"PartyMemo\\\":\\\"Nibanme\\\",\\\"SlotList\\\":["
				+ "{\\\"ActorSlot\\\":\\\"2\\\",\\\"WeaponSlot\\\":\\\"2\\\"},{\\\"ActorSlot\\\":\\\"1\\\",\\\"WeaponSlot\\\":\\\"1\\\"},{\\\"ActorSlot\\\":\\\"3\\\",\\\"WeaponSlot\\\":\\\"3\\\"}]}]\"}}";
			string output = run.PlayFromMainPage("click PartyPresetButton", "show", "click SelectButton", "click CloseButton", "show");

			Assert.Contains("PartyMemo \"Nibanme\"", output);
			Assert.Contains("\"inven_key\":\"2\"", output.Substring(output.IndexOf("api/equip_all")));
			Assert.Contains("Slot0\n            Name \"弓使い\"", PlayerRun.LastScreen(output));
		}
	}
}
