/*
 * Sends the end-of-run result to the server and then runs a callback. Both entry points read the
 * current ScoreModel from ModelManager's GamePlayStorage. When a ScoreModel exists, they call its
 * AddLast, gather its values and hand them with the game id to GamePlayController. When it is
 * null, they skip the API and run the callback a frame later through the shared coroutine.
 * ReportScore covers a plain score run, while ReportStory builds a nested Hashtable of counters
 * and also passes the selected story id and friend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ReportController : MonoBehaviour
    {
        /// <summary>
        /// Name searched for by Instance with GameObject.Find. The scene object carrying this
        /// component must have exactly this name, since nothing in this class renames it.
        /// </summary>
        protected static string lookupName = "ReportController";
        /// <summary>
        /// Cached component, filled on the first successful lookup.
        /// </summary>
        private static ReportController instance;

        public static ReportController Instance
        {
            // Returns null while no object of that name exists and caches nothing then, so each
            // later call searches again until one appears. Once found, the reference is reused
            // without further searches.
            get
            {
                if (instance == null)
                {
                    var go = GameObject.Find(lookupName);
                    if (go == null)
                    {
                        return null;
                    }
                    instance = go.GetComponent<ReportController>();
                    return instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// Reports a finished score run. The same action is given to CallGameEndApi in both
        /// callback positions, so the caller supplies a single continuation.
        /// </summary>
        public void ReportScore(Action reportScoreCompleteAction)
        {
            var scoreModel = ModelManager.Instance.GamePlayStorage.ScoreModel;
            if (scoreModel != null)
            {
                // 마지막 스코어 추가
                scoreModel.AddLast();

                var selectedGameid = ModelManager.Instance.GamePlayStorage.GameId;
                GamePlayController.Instance.CallGameEndApi(selectedGameid, scoreModel, reportScoreCompleteAction,
                    reportScoreCompleteAction);
            }
            else
            {
                // No score was recorded, so no API call is made; the action still runs, one frame
                // later.
                StartCoroutine(FakeOnReportScoreCoroutine(reportScoreCompleteAction));
            }
        }

        /// <summary>
        /// Unity treats a yielded value it does not recognise, such as this 1, as a wait of one
        /// frame. The action therefore runs on the next frame and never inside the caller's own
        /// call.
        /// </summary>
        private IEnumerator FakeOnReportScoreCoroutine(Action reportScoreCompleteAction)
        {
            yield return 1;
            reportScoreCompleteAction();
        }

        // 여기가 진짜 API 호출부분 
        public void ReportStory(Action<StoryModeResultValue> onComplete)
        {
            var scoreModel = ModelManager.Instance.GamePlayStorage.ScoreModel;

            var selectedFriend = ModelManager.Instance.SettingStorage.SelectedFriend;

            // With a score, the payload is built from it: a "clear" table and a "penalty" table
            // keyed by QuestObjectiveType names, where penalty holds the same counters as clear
            // except Combo, plus top-level totals. Kills, Distance, MaxCombo, Golds, BerserkUse,
            // RevivalUse and MoneyUse are cast to Int64 at the top level, while the destroy counts
            // are repeated there under their enum names without a cast.
            if (scoreModel != null)
            {
                // 마지막 스코어 추가
                scoreModel.AddLast();

                // 클리어 값들
                Hashtable clearHastTable = new Hashtable()
                {
                    {
                        "clear", new Hashtable()
                        {
                            {QuestObjectiveType.Distance.ToString(), scoreModel.Distance},
                            {QuestObjectiveType.Jumped.ToString(), scoreModel.Jumped},
                            {QuestObjectiveType.Double_jumped.ToString(), scoreModel.DoubleJumped},
                            {QuestObjectiveType.Destroyed_Barrier.ToString(), scoreModel.DestroyedBarrier},
                            {QuestObjectiveType.Destroyed_Slime.ToString(), scoreModel.DestroyedSlime},
                            {QuestObjectiveType.Destroyed_Minion.ToString(), scoreModel.DestroyedMinion},
                            {QuestObjectiveType.Destroyed_Multileg.ToString(), scoreModel.DestroyedMultileg},
                            {QuestObjectiveType.Destroyed_Champion.ToString(), scoreModel.DestroyedChampion},
                            {QuestObjectiveType.Destroyed_Air.ToString(), scoreModel.DestroyedAir},
                            {QuestObjectiveType.Destroyed_Box.ToString(), scoreModel.DestroyedBox},
                            {QuestObjectiveType.Destroyed_Bat.ToString(), scoreModel.DestroyedBat},
                            {QuestObjectiveType.Money.ToString(), scoreModel.Golds},
                            {QuestObjectiveType.Combo.ToString(), scoreModel.MaxCombo},
                            {QuestObjectiveType.Kills.ToString(), scoreModel.Kills},
                        }
                    },
                    {
                        "penalty", new Hashtable()
                        {
                            {QuestObjectiveType.Distance.ToString(), scoreModel.Distance},
                            {QuestObjectiveType.Jumped.ToString(), scoreModel.Jumped},
                            {QuestObjectiveType.Double_jumped.ToString(), scoreModel.DoubleJumped},
                            {QuestObjectiveType.Destroyed_Barrier.ToString(), scoreModel.DestroyedBarrier},
                            {QuestObjectiveType.Destroyed_Slime.ToString(), scoreModel.DestroyedSlime},
                            {QuestObjectiveType.Destroyed_Minion.ToString(), scoreModel.DestroyedMinion},
                            {QuestObjectiveType.Destroyed_Multileg.ToString(), scoreModel.DestroyedMultileg},
                            {QuestObjectiveType.Destroyed_Champion.ToString(), scoreModel.DestroyedChampion},
                            {QuestObjectiveType.Destroyed_Air.ToString(), scoreModel.DestroyedAir},
                            {QuestObjectiveType.Destroyed_Box.ToString(), scoreModel.DestroyedBox},
                            {QuestObjectiveType.Destroyed_Bat.ToString(), scoreModel.DestroyedBat},
                            {QuestObjectiveType.Money.ToString(), scoreModel.Golds},
                            {QuestObjectiveType.Kills.ToString(), scoreModel.Kills},
                        }
                    },
                    {"score", scoreModel.Score},
                    {"kill", (Int64) scoreModel.Kills},
                    {"distance", (Int64) scoreModel.Distance},
                    {"combo", (Int64)scoreModel.MaxCombo},
                    {"got_money", (Int64) scoreModel.Golds},
                    {"berserk", (Int64) scoreModel.BerserkUse},
                    {"revival", (Int64) scoreModel.RevivalUse},
                    {"used_money", (Int64) scoreModel.MoneyUse},
                    {
                        QuestObjectiveType.Destroyed_Barrier.ToString(),
                        scoreModel.DestroyedBarrier
                    },
                    {QuestObjectiveType.Destroyed_Slime.ToString(), scoreModel.DestroyedSlime},
                    {QuestObjectiveType.Destroyed_Minion.ToString(), scoreModel.DestroyedMinion},
                    {
                        QuestObjectiveType.Destroyed_Multileg.ToString(),
                        scoreModel.DestroyedMultileg
                    },
                    {
                        QuestObjectiveType.Destroyed_Champion.ToString(),
                        scoreModel.DestroyedChampion
                    },
                    {QuestObjectiveType.Destroyed_Air.ToString(), scoreModel.DestroyedAir},
                    {QuestObjectiveType.Destroyed_Box.ToString(), scoreModel.DestroyedBox},
                    {QuestObjectiveType.Destroyed_Bat.ToString(), scoreModel.DestroyedBat}
                };

                // The story id comes from the story model currently selected in StoryStorage.
                var selectedStoryId = ModelManager.Instance.StoryStorage.SelectedStoryModel.Id;
                var selectedGameid = ModelManager.Instance.GamePlayStorage.GameId;

                // onComplete is passed in both callback positions of CallStoryEndApi.
                GamePlayController.Instance.CallStoryEndApi(selectedStoryId, selectedGameid, clearHastTable,
                    selectedFriend, onComplete, onComplete);
            }
            else
            {
                StartCoroutine(FakeOnReportScoreCoroutine(() =>
                {
                    // Without a score, onComplete still runs a frame later, with a freshly
                    // constructed StoryModeResultValue in place of a server result.
                    onComplete(new StoryModeResultValue());
                }));
            }
        }
    }
}
