/*
 * Displays a shop item by switching a tk2d sprite to the frame named by resourceName.
 */
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class GUIShopItem : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private tk2dSprite spriteToUse;

		public void ShowItem(int amount, string resourceName)
		{
			spriteToUse.spriteId = spriteToUse.GetSpriteIdByName(resourceName);
		}
	}
}
