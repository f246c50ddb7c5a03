/*
 * Fills a weapon detail panel with attack, cooldown, type, option rows and a localised
 * description. When the weapon is being upgraded, it first shows the previous stats from
 * PrevWeaponModel. It then reveals arrows and the new values with short timed coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
    public class GotchaWeaponPanelView : ViewBase
	{
        [SerializeField] private List<Color> attributeColors;
		[SerializeField] private UILabel2 attack;
		[SerializeField] private UILabel2 cooltime;
		[SerializeField] private UILabel2 weaponType;

		[SerializeField] private GameObject trainObject;
		[SerializeField] private GameObject attackArrow;
		[SerializeField] private UILabel2 attackUp;
		[SerializeField] private GameObject cooltimeArrow;
		[SerializeField] private UILabel2 cooltimeUp;

		[SerializeField] private UILabel2 attackLabel;
		[SerializeField] private UILabel2 cooltimeLabel;
		[SerializeField] private UILabel2 weaponTypeLabel;

		[SerializeField] private List<UISprite> optionIcons;
		[SerializeField] private List<UILabel2> optionLabels;

		[SerializeField] private UILabel2 detailText;

		public override void Init()
		{
			base.Init();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetWeapon(WeaponModel target, bool isUpgrading)
		{
			OptionStorage optionStorage = ModelManager.Instance.OptionStorage;


			attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
			cooltimeLabel.text = TextManager.Instance["Gotcha.InfoLabel.Cooltime"];
			weaponTypeLabel.text = TextManager.Instance["Gotcha.InfoLabel.WeaponType"];
			
			// While upgrading, the old values stay in the main labels and the arrows and new-value
			// labels start hidden. An attack change runs the attack reveal, which chains the
			// cooldown reveal if cooldown changed too. A cooldown-only change runs just the
			// cooldown reveal, and no change shows no arrows.
			if(isUpgrading)
			{
				trainObject.SetActive(true);
				attack.text = target.PrevWeaponModel.Attack.ToString();
				cooltime.text = target.PrevWeaponModel.Cooltime.ToString();

				attackArrow.SetActive(false);
				attackUp.gameObject.SetActive(false);
				cooltimeArrow.SetActive(false);
				cooltimeUp.gameObject.SetActive(false);

				if(target.PrevWeaponModel.Attack != target.Attack){
					StartCoroutine(ShowUpgradeAniCoroutineAttack(target));
				}else if(target.PrevWeaponModel.Cooltime != target.Cooltime){
					StartCoroutine(ShowUpgradeAniCoroutineSpeed(target.Cooltime));
				}
			}
			else
			{
				trainObject.SetActive(false);
				attack.text = target.Attack.ToString();
				cooltime.text = target.Cooltime.ToString();
			}
			
			weaponType.text = EnumToText.WeaponTypeToString(target.type);

			
			int count = 0;
			// Options fill slots from index 0, so optionIcons and optionLabels need at least
			// OptionList.Count entries. The five element names and the two listed special options
			// use colours 0 to 6, and anything else uses colour 7, so attributeColors needs eight
			// entries.
			if(target.OptionList != null && target.OptionList.Count > 0)
			{
				for(int i = 0; i < target.OptionList.Count; i++)
				{
					optionIcons[i].spriteName = optionStorage.GetInfo(target.OptionList[i]).IconSpriteName;
					optionLabels[i].text = optionStorage.GetInfo(target.OptionList[i]).Name;
					optionIcons[i].enabled = true;
					optionLabels[i].enabled = true;
                    switch(target.OptionList[i])
                    {
                        case "Fire":       optionLabels[i].color = attributeColors[0]; break;
                        case "Water":      optionLabels[i].color = attributeColors[1]; break;
                        case "Nature":     optionLabels[i].color = attributeColors[2]; break;
                        case "Dark":       optionLabels[i].color = attributeColors[3]; break;
                        case "Light":      optionLabels[i].color = attributeColors[4]; break;

                        case "SellMoreRuby":optionLabels[i].color = attributeColors[5]; break;
                        case "SacrifficeExp":optionLabels[i].color = attributeColors[6]; break;

                        default:           optionLabels[i].color = attributeColors[7]; break;
                    }
					count ++;
				}
			}
			
			// Unused option slots are disabled; filled slots are re-enabled above.
			for(int i = count; i < optionIcons.Count && i < optionLabels.Count; i++)
			{
				optionIcons[i].enabled = false;
				optionLabels[i].enabled = false;
			}
			
			// The key is built from the weapon id, so id 12 reads "Weapon.12.Description".
			detailText.text =  TextManager.Instance["Weapon."+ target.Id +".Description"];
		}
		/// <summary>
		/// Sets the new attack text, waits 0.3 s, shows the arrow, waits another 0.3 s and shows
		/// the value. The cooldown values are read up front, and any chained cooldown reveal starts
		/// only after this one, 0.6 s in.
		/// </summary>
		private IEnumerator ShowUpgradeAniCoroutineAttack(WeaponModel target)
		{
			attackUp.text = target.Attack.ToString();

			float prevCool = target.PrevWeaponModel.Cooltime;
			float cool = target.Cooltime;
			
			
			yield return new WaitForSeconds(0.3f);
			attackArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			attackUp.gameObject.SetActive(true);

			if(prevCool != cool){
				StartCoroutine(ShowUpgradeAniCoroutineSpeed(cool));
			}
		}
		/// <summary>
		/// Same reveal for cooldown: the arrow appears after 0.3 s and the given new value 0.3 s
		/// later.
		/// </summary>
		private IEnumerator ShowUpgradeAniCoroutineSpeed(float cool)
		{
			cooltimeUp.text = cool.ToString();
            
            yield return new WaitForSeconds(0.3f);
            cooltimeArrow.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            cooltimeUp.gameObject.SetActive(true);
		}
        /// <summary>
        /// Hides all four upgrade markers, then reveals the attack arrow, attack value, cooldown
        /// arrow and cooldown value one at a time every 0.3 s, taking 1.2 s in total.
        /// </summary>
        private IEnumerator ShowUpgradeAniCoroutine()
        {
            attackArrow.SetActive(false);
            attackUp.gameObject.SetActive(false);
            cooltimeArrow.SetActive(false);
            cooltimeUp.gameObject.SetActive(false);
            
            yield return new WaitForSeconds(0.3f);
            
            attackArrow.SetActive(true);
            
            
            yield return new WaitForSeconds(0.3f);
            attackUp.gameObject.SetActive(true);
            
            yield return new WaitForSeconds(0.3f);
            
            cooltimeArrow.SetActive(true);
            
            yield return new WaitForSeconds(0.3f);
            cooltimeUp.gameObject.SetActive(true);
        }
    }
}
