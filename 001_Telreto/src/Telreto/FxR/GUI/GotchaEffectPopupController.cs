/*
 * Plays a reveal for each draw result in turn. Init takes the result list, retry price and retry
 * callback from the metadata, then starts PlayEffect by name. PlayEffect turns the head of the
 * list into a model, plays a start effect and then an end effect chosen by its rank, and shows the
 * actor or weapon. It then offers Next buttons while more results remain, or Final buttons for the
 * last one. Next drops the head and replays. Skip, allowed only during the animation, stops the
 * coroutine and jumps to the end effect. tmpStartEffect and tmpEndEffect hold the live effect
 * instances shared by these paths.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
    public class GotchaEffectPopupController : PopupController
    {
        /// <summary>
        /// Uniform x/y scale given to each spawned effect; it also sets the trail width divisor
        /// below.
        /// </summary>
        [SerializeField]
        private float effectScale = 40f;

        [SerializeField]
        private Vector3 effectOffset = new Vector3(0f, -45f, 0f);

        private GotchaEffectPopupView gotchaEffectPopupView;
        private ArrayList gotchaResultList;
        private GotchaModel gotchaModel;
        private Transform tmpStartEffect;
        private Transform tmpEndEffect;
        private Action retryAction;
        /// <summary>
        /// True only between building the model and the end of the 0.6 s wait in PlayEffect; Skip
        /// is ignored outside that window.
        /// </summary>
        private bool canSkip;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            gotchaEffectPopupView = view as GotchaEffectPopupView;
            GotchaEffectPopupEntityMetaData meta = metadata as GotchaEffectPopupEntityMetaData;
            // Without matching metadata nothing is set up and no reveal starts.
            if (null != meta)
            {
                gotchaResultList = meta.GotchaResultList;
                gotchaEffectPopupView.SetRetryPrice(meta.GotchaRetryPrice, gotchaResultList.Count);
                retryAction = meta.GotchaRetryAction;

                // Started by name so that StopCoroutine("PlayEffect") in OnSkipButtonPressed can
                // stop it, because Unity's string-based StopCoroutine only stops coroutines
                // started by name.
                StartCoroutine("PlayEffect");
            }
        }

        IEnumerator PlayEffect()
        {
            // An empty result list ends the coroutine without showing anything.
            if (0 != gotchaResultList.Count)
            {
                gotchaEffectPopupView.ShowItemInfo(false);
                gotchaEffectPopupView.HideAllButtons();
                gotchaEffectPopupView.ShowLoadingLabel(true);

                // The head of the list is always the result being shown; OnNextButtonPressed
                // removes it before replaying.
                Hashtable gotchaResult = gotchaResultList[0] as Hashtable;
                gotchaModel = ModelManager.Instance.GotchaStorage.GenerateGotchaModelForResult(gotchaResult);

                canSkip = true;

                // If the model has neither a slot nor a weapon, rank and sound name stay empty
                // when the effect paths and sound are looked up.
                string rank = string.Empty;
                string soundName = string.Empty;

                if (null != gotchaModel.SlotModel)
                {
                    rank = gotchaModel.SlotModel.ActorModel.Rank;
                    soundName = gotchaModel.SlotModel.ActorModel.quoteSoundName;
                }
                else if (null != gotchaModel.WeaponModel)
                {
                    rank = gotchaModel.WeaponModel.Rank;
                    soundName = gotchaModel.WeaponModel.attackSoundName;
                }

                SoundController.Instance.PlayEffect(SoundType.GOTCHA_EFFECT);

                string startPath = ModelManager.Instance.RankDataStorage.GetGotchaEffectStartPath(rank);
                Transform startEffect = ResourceManager.Instance.LoadEffectResource(startPath);
                if (null != startEffect)
                {
                    tmpStartEffect = Instantiate(startEffect) as Transform;
                    tmpStartEffect.transform.parent = transform;
                    tmpStartEffect.transform.localScale = new Vector3(effectScale, effectScale, 1f);
                    tmpStartEffect.transform.localPosition = effectOffset;

                    TrailRenderer tmpTrailRenderer = tmpStartEffect.GetComponentInChildren<TrailRenderer>();
                    // Dividing by 320 / effectScale is the same as multiplying by effectScale /
                    // 320. With the default 40 the divisor is 8, so a start width of 16 becomes 2.
                    tmpTrailRenderer.startWidth = tmpTrailRenderer.startWidth / (320f / effectScale);
                    tmpTrailRenderer.endWidth = tmpTrailRenderer.endWidth / (320f / effectScale);
                }

                yield return new WaitForSeconds(0.4f);

                // Once this reference is dropped, a skip at this point no longer touches the start
                // instance and only replaces the end effect.
                tmpStartEffect = null;
                gotchaEffectPopupView.ShowLoadingLabel(false);

                string endPath = ModelManager.Instance.RankDataStorage.GetGotchaEffectEndPath(rank);
                Transform endEffect = ResourceManager.Instance.LoadEffectResource(endPath);
                if (null != endEffect)
                {
                    tmpEndEffect = Instantiate(endEffect) as Transform;
                    tmpEndEffect.transform.parent = transform;
                    tmpEndEffect.transform.localScale = new Vector3(effectScale, effectScale, 1f);
                    tmpEndEffect.transform.localPosition = effectOffset;
                }

                yield return new WaitForSeconds(0.6f);

                canSkip = false;

                gotchaEffectPopupView.ShowItemInfo(true);
                SoundController.Instance.PlayEffectByName(soundName);

                if (null != gotchaModel.SlotModel)
                {
                    gotchaEffectPopupView.SetActor(gotchaModel.SlotModel);
                }
                else if (null != gotchaModel.WeaponModel)
                {
                    gotchaEffectPopupView.SetWeapon(gotchaModel.WeaponModel);
                }

                // More than one entry left means another result follows. With 3 results the
                // buttons go Next, Next, Final.
                if (1 < gotchaResultList.Count)
                {
                    gotchaEffectPopupView.ShowNextButtons();
                }
                else
                {
                    gotchaEffectPopupView.ShowFinalButtons();
                }
            }
        }

        /// <summary>
        /// Clears the current end effect, the displayed actor or weapon and any playing sounds
        /// before the next result starts. Otherwise they would stay alongside the new reveal.
        /// </summary>
        void OnNextButtonPressed()
        {
            if (0 != gotchaResultList.Count)
            {
                if (null != tmpEndEffect)
                {
                    Destroy(tmpEndEffect.gameObject);
                }
                tmpEndEffect = null;

                gotchaEffectPopupView.DestroyActorAndWeapon();
                SoundController.Instance.StopAllEffect();

                gotchaResultList.RemoveAt(0);
                StartCoroutine("PlayEffect");
            }
        }

        /// <summary>
        /// A shortened version of PlayEffect's second half. It removes any effect instances,
        /// respawns the end effect for the same rank, and after 0.3 s shows the same item and
        /// buttons.
        /// </summary>
        IEnumerator PlaySkipEffect()
        {
            if (null != tmpStartEffect)
            {
                // Destroy takes effect at the end of the frame, so deactivating first hides the
                // start effect at once.
                tmpStartEffect.gameObject.SetActive(false);
                Destroy(tmpStartEffect.gameObject);
            }

            if (null != tmpEndEffect)
            {
                Destroy(tmpEndEffect.gameObject);
            }
            tmpEndEffect = null;

            gotchaEffectPopupView.DestroyActorAndWeapon();

            string rank = string.Empty;
            string soundName = string.Empty;

            if (null != gotchaModel.SlotModel)
            {
                rank = gotchaModel.SlotModel.ActorModel.Rank;
                soundName = gotchaModel.SlotModel.ActorModel.quoteSoundName;
            }
            else if (null != gotchaModel.WeaponModel)
            {
                rank = gotchaModel.WeaponModel.Rank;
                soundName = gotchaModel.WeaponModel.attackSoundName;
            }

            gotchaEffectPopupView.ShowLoadingLabel(false);
            string endPath = ModelManager.Instance.RankDataStorage.GetGotchaEffectEndPath(rank);
            Transform endEffect = ResourceManager.Instance.LoadEffectResource(endPath);
            if (null != endEffect)
            {
                tmpEndEffect = Instantiate(endEffect) as Transform;
                tmpEndEffect.transform.parent = transform;
                tmpEndEffect.transform.localScale = new Vector3(effectScale, effectScale, 1f);
                tmpEndEffect.transform.localPosition = effectOffset;
            }

            gotchaEffectPopupView.ShowLoadingLabel(false);

            yield return new WaitForSeconds(0.3f);

            gotchaEffectPopupView.ShowItemInfo(true);

            SoundController.Instance.PlayEffectByName(soundName);

            if (null != gotchaModel.SlotModel)
            {
                gotchaEffectPopupView.SetActor(gotchaModel.SlotModel);
            }
            else if (null != gotchaModel.WeaponModel)
            {
                gotchaEffectPopupView.SetWeapon(gotchaModel.WeaponModel);
            }

            if (1 < gotchaResultList.Count)
            {
                gotchaEffectPopupView.ShowNextButtons();
            }
            else
            {
                gotchaEffectPopupView.ShowFinalButtons();
            }
        }

        void OnSkipButtonPressed()
        {
            if (canSkip)
            {
                canSkip = false;
                // canSkip is cleared before the restart so a second press cannot start another
                // skip coroutine.
                StopCoroutine("PlayEffect");
                StartCoroutine(PlaySkipEffect());
            }
        }

        void OnRetryButtonPressed()
        {
            // Open popups are closed before the callback runs, so a retry starts without this
            // popup on screen.
            GUIController.Instance.CloseEntityPopupExceptTooltip();
            if (null != retryAction)
            {
                retryAction();
            }
        }

        void OnInfoButtonPressed()
        {
            GotchaPopupEntityMetaData meta = new GotchaPopupEntityMetaData();
            meta.Popup = GotchaPopupType.INFO.ToString();
            meta.SoundType = SoundType.NORMAL_POPUP.ToString();
            // The end effect is hidden while the info popup is open, and confirming that popup
            // shows it again.
            meta.OkayAction = () =>
                {
                    tmpEndEffect.gameObject.SetActive(true);
                };

            if (null != gotchaModel.SlotModel)
            {
                meta.Slot = gotchaModel.SlotModel;
            }
            else if (null != gotchaModel.WeaponModel)
            {
                meta.Weapon = gotchaModel.WeaponModel;
            }

            tmpEndEffect.gameObject.SetActive(false);

            GUIController.Instance.OpenEntityPopup("Popup/InfoPopup/InfoPopupPanel", meta);
        }

        /// <summary>
        /// Also removes the actor or weapon that the view spawned for the current result.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            gotchaEffectPopupView.DestroyActorAndWeapon();
        }
    }
}
