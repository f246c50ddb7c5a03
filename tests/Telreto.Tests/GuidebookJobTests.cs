using Xunit;

namespace Telreto.Tests
{
	/// <summary>
	/// The guidebook as a user opens it from the others menu: item_book's characters and weapons, owned entries
	/// told apart from those not yet owned.
	/// </summary>
	public class GuidebookJobTests
	{
		[Fact]
		public void Guidebook_ListsOwnedAndNotYetOwned_PerTab()
		{
			string output = new PlayerRun().PlayFromMainPage("click OthersButton", "click GuidebookButton", "show", "click WeaponTab", "show");

			Assert.Contains("api/item_book", output);
			string characters = output.Substring(output.IndexOf("GuidebookPopupPanel"), output.LastIndexOf("scene OutGame\n") - output.IndexOf("GuidebookPopupPanel"));
			string weapons = output.Substring(output.LastIndexOf("scene OutGame\n"));
			Assert.Contains("Count \"2/3\"", characters);
			Assert.Contains("P2\n                    Bg [Guide_BG_Thumb_Off]", characters);
			Assert.Contains("Count \"1/2\"", weapons);
			Assert.Contains("P0\n                    Bg [Guide_BG_Thumb_On]", weapons);
			Assert.Contains("P1\n                    Bg [Guide_BG_Thumb_Off]", weapons);
		}
	}
}
