/*
 * Drives one guidebook row of portraits. Each slot is filled from GuidebookStorage by id and drawn
 * as an actor or a weapon, depending on which collection WhereIt reports for that id. A portrait
 * press reads the id from the pressed object's StringTag and opens the info popup for it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GuidebookItemController : ControllerBase
	{
		private GuidebookItemView guidebookItemView;

		/// <summary>
		/// Gives the number of portrait slots in the row, taken from the view, or 0 before Init.
		/// The list controller uses it as the number of ids per row.
		/// </summary>
		public int Portraits
		{
			get
			{
				if (guidebookItemView != null)
				{
					return guidebookItemView.Portraits;
				}
				return 0;
			}
		}

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);
			guidebookItemView = view as GuidebookItemView;
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// An id that WhereIt maps to neither type leaves the slot unchanged.
		/// </summary>
		public void SetTargetItem(int target, string id)
		{
			GuidebookStorage guidebookStorage = ModelManager.Instance.GuidebookStorage;
			if (guidebookStorage.WhereIt(id) == typeof(ActorModel))
			{
				guidebookItemView.SetTargetItem(target, guidebookStorage.GetInstantSlotModel(id).ActorModel, guidebookStorage.isCollected(id));
			}
			else if (guidebookStorage.WhereIt(id) == typeof(WeaponModel))
			{
				guidebookItemView.SetTargetItem(target, guidebookStorage.GetInstantWeaponModel(id), guidebookStorage.isCollected(id));
			}
		}

		/// <summary>
		/// Used for slots past the end of the id list, to switch the slot on or off.
		/// </summary>
		public void SetTargetItem(int target, bool enable)
		{
			guidebookItemView.SetTargetItem(target, enable);
		}

		private void OnPortraitPressed(GameObject sender)
		{
			string targetId = sender.GetComponent<StringTag>().StrTag;

			GotchaPopupEntityMetaData metaData = null;

			if (ModelManager.Instance.GuidebookStorage.WhereIt(targetId) == typeof(ActorModel))
			{
				SlotModel slotModel = ModelManager.Instance.GuidebookStorage.GetInstantSlotModel(targetId);

				GuidebookStorage target = ModelManager.Instance.GuidebookStorage;
				List<string> nameList = new List<string>();

				// Only collected actors get a voice. Their quote, jump and berserk sound names are
				// shuffled and the first one after the shuffle is used, so a press can pick any of
				// the three.
				if (target.isCollected(targetId))
				{
					nameList.Add(slotModel.ActorModel.quoteSoundName);
					nameList.Add(slotModel.ActorModel.jumpSoundName);
					nameList.Add(slotModel.ActorModel.berserkSoundName);

					Shuffler.Shuffle(nameList);

					metaData = new GotchaPopupEntityMetaData()
					{
						Popup = GotchaPopupType.INFO.ToString(),
						Slot = slotModel,
						SoundType = SoundType.NORMAL_POPUP.ToString(),
						VocieName = nameList[0]
					};
				}
				else
				{

					metaData = new GotchaPopupEntityMetaData()
					{
						Popup = GotchaPopupType.INFO.ToString(),
						Slot = slotModel,
						SoundType = SoundType.NORMAL_POPUP.ToString()
					};
				}
			}
			else if (ModelManager.Instance.GuidebookStorage.WhereIt(targetId) == typeof(WeaponModel))
			{
				metaData = new GotchaPopupEntityMetaData()
				{
					Popup = GotchaPopupType.INFO.ToString(),
					Weapon = ModelManager.Instance.GuidebookStorage.GetInstantWeaponModel(targetId),
					SoundType = SoundType.NORMAL_POPUP.ToString()
				};
			}
			// Ids of neither type open nothing.
			if (metaData != null)
			{
				GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", metaData);
			}
		}
	}
}
