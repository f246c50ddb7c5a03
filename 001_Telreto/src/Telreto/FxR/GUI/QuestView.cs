/*
 * Shows the quest tally as "succeeded/total" from QuestStorage when Init runs; SetAmountCount
 * rewrites it later, for example 3 and 10 give "3/10".
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class QuestView : ViewBase
	{
		[SerializeField] private UILabel2 questAmount;
		
		public override void Init()
		{
			base.Init();
			QuestStorage questStorage = ModelManager.Instance.QuestStorage;
			
			SetAmountCount(questStorage.SucceedQuestDictionaryCount, questStorage.QuestDictionary.Count);
		}

		protected override void OnDestroy()
		{
			
			base.OnDestroy();
		}

		public void SetAmountCount(int compeleteCount, int amountCount)
		{
			questAmount.text = compeleteCount + "/" + amountCount;
		}
	}
}
