/*
 * Shows a weapon in a panel view and handles the panel's two buttons. The retrain button runs a
 * callback the caller supplies, and the skill icon opens a summary popup that lists the weapon's
 * options. Each setter first caches the view reference, so it can be called before Init(metadata).
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Telreto.FxR.GUI
{
	public class GotchaWeaponPanelController : ControllerBase
	{
		[SerializeField]
		private SummaryOpenOption summaryOpenOption;


		/// <summary>
		/// Holds the base view cast to the panel type. It stays null until Init() runs, and the
		/// cast also gives null if the view is of another type.
		/// </summary>
		private GotchaWeaponPanelView gotchaWeaponPanelView;
		private bool isInited;

		private Action retrain;

		private WeaponModel weaponModel;

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			Init();
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void Init()
		{
			gotchaWeaponPanelView = view as GotchaWeaponPanelView;

			isInited = true;
		}

		/// <summary>
		/// Shows the weapon in plain mode (the false flag) and keeps it for the skill popup.
		/// </summary>
		public void SetWeapon(WeaponModel target)
		{
			if (!isInited)
			{
				Init();
			}
			gotchaWeaponPanelView.SetWeapon(target, false);
			weaponModel = target;
		}

		/// <summary>
		/// Works like SetWeapon but sets the upgrade flag and keeps a retrain callback for
		/// OnRetrainButtonPressed.
		/// </summary>
		public void SetWeaponUpgrade(WeaponModel target, Action retrainAction)
		{
			if (!isInited)
			{
				Init();
			}
			gotchaWeaponPanelView.SetWeapon(target, true);

			retrain = retrainAction;

			weaponModel = target;
		}

		public void OnRetrainButtonPressed()
		{
			if (retrain != null)
			{

				retrain();
			}
		}

		public void OnSkillIconPressed()
		{
			if (weaponModel == null)
			{
				return;
			}
			if (weaponModel.OptionList == null || weaponModel.OptionList.Count == 0)
			{
				return;
			}

			OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
			List<SummaryData> summaryDataListTemp = new List<SummaryData>();

			// Options with no entry in OptionStorage are skipped, so the popup can list fewer
			// items than OptionList holds.
			foreach (string option in weaponModel.OptionList)
			{
				OptionInfo optionInfo = optionStorage.GetInfo(option);
				if (optionInfo != null)
				{
					SummaryData summaryData = new SummaryData(SummaryIconType.CommonAtlas,
															  optionInfo.IconBigSpriteName,
															  optionInfo.Name,
															  optionInfo.Description);
					summaryDataListTemp.Add(summaryData);
				}
			}

			// No popup opens when none of the options resolved.
			if (summaryDataListTemp.Count > 0)
			{
				GUIController.Instance.OpenEntityPopup("Popup/SummaryPopup/SummaryPopup", new SummaryPopupEntityMetaData() { SummaryItems = summaryDataListTemp, isOverlayPanel = true, OpenOption = summaryOpenOption });
			}
		}
	}
}
