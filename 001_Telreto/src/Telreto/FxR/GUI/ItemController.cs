/*
 * Handles the buttons of the popup shown when a run ends by game over or time over. The use button
 * spends a resurrection and restarts play, and the exit button ends either the story game or the
 * regular game. Both paths set Time.timeScale back to 1 before restarting or finishing play.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class ItemController : PopupController
	{
		public ItemController () : base ()
		{

		}

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
		}

		/// <summary>
		/// Waits two frames. Then, outside the tutorial, with a berserk item left and the score
		/// stage at 0, it spends the start berserk, restarts play and applies berserk for 2.5 times
		/// the normal duration, so 4 s becomes 10 s.
		/// </summary>
		IEnumerator UseStartItemCoroutine ()
		{
			yield return 1;
			yield return 1;
			if (!TutorialController.Instance.IsTutorial &&
				ModelManager.Instance.GamePlayStorage.BerserkItmeLeft > 0 &&
				ScoreController.Instance.ScoreModel.Stage == 0) {
				Time.timeScale = 1;
				ScoreController.Instance.UseStartBerserk ();

				PhaseController.Instance.PlayGameAgain (false);
				HeroController.Instance.HeroEffect.ProcessBerserk (HeroController.Instance.HeroEffect.BerserkDuration * 2.5f);
			} 
		}

		/// <summary>
		/// Acts only in the GAMEOVER phase; in TIMEOVER it does nothing.
		/// </summary>
		public void OnButtonPressed ()
		{
			if (PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
				PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER) {
				if (PhaseController.Instance.CurrentGamePhase != GamePhase.FINAL &&
					PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER ) {
					Time.timeScale = 1;
					ScoreController.Instance.UseResurrection ();

					PhaseController.Instance.PlayGameAgain (true);
					HeroController.Instance.HeroEffect.ProcessResurrection (true);
					HeroController.Instance.HeroEffect.ProcessBerserk ();
				} 
			}
		}

		/// <summary>
		/// Stops PhaseController's coroutines before finalizing, so no pending phase routine keeps
		/// running after the game is finalized.
		/// </summary>
		public void OnExitButtonPressed ()
		{
			if (PhaseController.Instance.CurrentGamePhase == GamePhase.TIMEOVER ||
				PhaseController.Instance.CurrentGamePhase == GamePhase.GAMEOVER) {
				if (PhaseController.Instance.CurrentGamePhase != GamePhase.FINAL ) {
					if (ModelManager.Instance.SettingStorage.StoryModeActive) {
						Time.timeScale = 1;
						PhaseController.Instance.StopAllCoroutines ();
						PhaseController.Instance.FinalizeStoryGame (true);
					} else {
						Time.timeScale = 1;
						PhaseController.Instance.StopAllCoroutines ();
						PhaseController.Instance.FinalizeIngame (0);
					}
				}
			}
		}
	}
}
