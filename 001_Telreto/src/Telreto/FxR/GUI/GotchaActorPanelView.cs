/*
 * Fills the hero detail panel from an ActorModel: attack and speed, main and unique weapon, option
 * icons and labels, and description. When isUpgrading is true it first shows the previous stats
 * and then animates the new values with coroutines, attack first and then speed, each revealing an
 * arrow and the new number in 0.3-second steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class GotchaActorPanelView : ViewBase 
	{

		/// <summary>
		/// Colors indexed by option: 0 to 6 for the named options matched in SetActorModel and 7
		/// for all others, so the list needs at least eight entries.
		/// </summary>
		[SerializeField]
		private List<Color> attributeColors;

		[SerializeField]
		private UILabel2 attack;

		[SerializeField]
		private UILabel2 agility;
		
		[SerializeField]
		private UILabel2 mainWeapon;
		
		[SerializeField]
		private UILabel2 uniqueWeapon;

		[SerializeField]
		private GameObject trainObject;

		[SerializeField]
		private GameObject attackArrow;

		[SerializeField]
		private UILabel2 attackUp;

		[SerializeField]
		private GameObject agilityArrow;

		[SerializeField]
		private UILabel2 agilityUp;
		
		[SerializeField]
		private UILabel2 attackLabel;
		
		[SerializeField]
		private UILabel2 agilityLabel;
		
		[SerializeField]
		private UILabel2 mainWeaponLabel;

		[SerializeField]
		private UILabel2 uniqueWeaponLabel;

		[SerializeField]
		private UISprite uniqueWeaponIcon;
		
		[SerializeField]
		private List<UISprite> optionIcons;
		
		[SerializeField]
		private List<UILabel2> optionLabels;
		
		[SerializeField]
		private UILabel2 details;
		
		public GotchaActorPanelView() {}
		
		public override void Init()
		{
			base.Init ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private static Dictionary<string, int> afi;

		public void SetActorModel(ActorModel target, bool isUpgrading)
		{
			OptionStorage os = ModelManager.Instance.OptionStorage;
			
			attackLabel.text = TextManager.Instance["Gotcha.InfoLabel.Attack"];
			agilityLabel.text = TextManager.Instance["Gotcha.InfoLabel.Speed"];
			mainWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.MainWeapon"];
			uniqueWeaponLabel.text = TextManager.Instance["Gotcha.InfoLabel.UniqueWeapon"];
			
			if(isUpgrading)
			{
				trainObject.SetActive(true);
				attack.text = target.PrevActorModel.Attack.ToString();
				agility.text = target.PrevActorModel.Speed.ToString();
				attackArrow.SetActive(false);
				attackUp.gameObject.SetActive(false);
				agilityArrow.SetActive(false);
				agilityUp.gameObject.SetActive(false);
				
				// Only one chain is started here: if attack changed, its coroutine starts the
				// speed one itself when speed changed too; otherwise speed runs alone.
				if(target.PrevActorModel.Attack != target.Attack)
				{
					StartCoroutine(ShowUpgradeAniCoroutineAttack(target));
				}
				else if(target.PrevActorModel.Speed != target.Speed)
				{
					StartCoroutine(ShowUpgradeAniCoroutineSpeed(target.Speed));
				}
			}
			else
			{
				trainObject.SetActive(false);
				attack.text = target.Attack.ToString();
				agility.text = target.Speed.ToString();
			}
			
			// weapon					
			mainWeapon.text = EnumToText.WeaponTypeToString(target.prefer);
			// A null or empty best weapon hides the unique weapon icon, caption and value; the
			// value's text is still assigned but stays hidden.
			uniqueWeaponIcon.enabled = !string.IsNullOrEmpty(target.best);
			uniqueWeaponLabel.enabled = !string.IsNullOrEmpty(target.best);
			uniqueWeapon.enabled = !string.IsNullOrEmpty(target.best);
			uniqueWeapon.text = TextManager.Instance["Weapon." + target.best + ".Name"];
			
			// option
			int ui = 0;
			// Each option fills the slot at its own index, so OptionList may hold no more entries
			// than optionIcons and optionLabels; the sprite and name come from OptionStorage.
			if(target.OptionList != null && target.OptionList.Count != 0)
			{
				for(int i = 0 ; i < target.OptionList.Count ; i++)
				{
					optionIcons[i].spriteName = os.GetInfo(target.OptionList[i]).IconSpriteName;
					optionLabels[i].text = os.GetInfo(target.OptionList[i]).Name;
					optionIcons[i].enabled = true;
					optionLabels[i].enabled = true;
					switch(target.OptionList[i])
					{
						case "Fire": 
							optionLabels[i].color = attributeColors[0]; 
							break;
						case "Water": 
							optionLabels[i].color = attributeColors[1]; 
							break;
						case "Nature": 
							optionLabels[i].color = attributeColors[2]; 
							break;
						case "Dark": 
							optionLabels[i].color = attributeColors[3]; 
							break;
						case "Light": 
							optionLabels[i].color = attributeColors[4]; 
							break;
						case "SellMoreRuby": 
							optionLabels[i].color = attributeColors[5]; 
							break;
						case "SacrifficeExp": 
							optionLabels[i].color = attributeColors[6]; 
							break;
						default: 
							optionLabels[i].color = attributeColors[7]; 
							break;
					} 
					ui++;
				}
			}
			// Slots from the count of filled options onward are hidden, so options from a
			// previously shown actor do not linger; with no options every slot is hidden.
			for(int i = ui ; i < optionIcons.Count && i < optionLabels.Count ; i++)
			{
				optionIcons[i].enabled = false;	
				optionLabels[i].enabled = false;	
			}
			
			details.text = TextManager.Instance["Hero." + target.Id + ".Description"];
		}

		/// <summary>
		/// Both speeds are read before the first wait, so the chained speed step uses the values
		/// from when the attack animation began.
		/// </summary>
		private IEnumerator ShowUpgradeAniCoroutineAttack(ActorModel target)
		{
			attackUp.text = target.Attack.ToString();
			float prevSpeed = target.PrevActorModel.Speed;
			float speed = target.Speed;
			yield return new WaitForSeconds(0.3f);
			attackArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			attackUp.gameObject.SetActive(true);
			
			if(prevSpeed != speed)
			{
				StartCoroutine(ShowUpgradeAniCoroutineSpeed(speed));
			}
		}
		
		/// <summary>
		/// The new speed text is set at once while still hidden; the arrow shows after 0.3 seconds
		/// and the value after another 0.3.
		/// </summary>
		private IEnumerator ShowUpgradeAniCoroutineSpeed(float speed)
		{
			agilityUp.text = speed.ToString();
			yield return new WaitForSeconds(0.3f);
			agilityArrow.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			agilityUp.gameObject.SetActive(true);
		}
	}
}
