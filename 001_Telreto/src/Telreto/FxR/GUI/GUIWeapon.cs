/*
 * Shows a weapon image by finding the frame with the given name in the "WeaponAssets" sprite group
 * and attaching it to a renderer. Init runs lazily from Start or from any public call, so the
 * group loads once even when ShowWeapon runs before Start.
 */
using EasyMotion2D;
using Telreto.FxR;
using System.Linq;

namespace Telreto.FxR.GUI
{
	public class GUIWeapon : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private SpriteRenderer spriteRenderer;
		[UnityEngine.SerializeField]
		private SpriteGroup weaponSpriteGroup;
		bool isInited;

		#region UnityMethod
		private void Start()
		{
			Init();
		}
		#endregion

		#region LoadMethod
		private void Init()
		{
			if (isInited)
				return;

			isInited = true;

			weaponSpriteGroup = ResourceManager.Instance
				.LoadSpriteGroupResource("WeaponAssets");
		}
		#endregion

		#region ShowMethod
		public void ShowWeapon(string resourceName)
		{
			Init();

			// The renderer is cleared first, so an unknown name leaves it empty instead of still
			// showing the previous weapon.
			spriteRenderer.Clear();
			var targetSprite = weaponSpriteGroup.frames
				.Where(n => n.name == resourceName)
				.FirstOrDefault();

			if (targetSprite != null)
			{
				spriteRenderer.AttachSprite(targetSprite);
			}
		}
		#endregion

		public void SetRotation(float degree)
		{
			Init();

			spriteRenderer.localRotation = degree;
		}
	}
}
