/*
 * Plays the game's music and sound effects from AudioSources wired in the inspector, gated by the
 * BGM and EffectSound flags in ModelManager's SettingStorage. PlayBGM switches between three music
 * sources, stopping the other two each time, and StopBGM resets that state. PlayEffect sends fixed
 * effects to their own dedicated source. Effects named by string are resolved through
 * GetEffectClip, which loads each clip once and caches it. They are then either played on a
 * rotating pool of shared sources or fired as a one-shot at this object's position. Awake renames
 * the object so the static Instance lookup can find it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telreto.FxR.GUI;
using System.Collections;

namespace Telreto.FxR
{
    public class SoundController : MonoBehaviour
    {
        /// <summary>
        /// Which music track PlayBGM last selected. NONE is set only by the field's initial value
        /// and by StopBGM.
        /// </summary>
        public enum CurrentBGMType
        {
            NONE,
            MAIN,
            TITLE,
            GAME_OVER
        }

        /// <summary>
        /// Compared with the requested type in PlayBGM, so the track already playing is not
        /// restarted.
        /// </summary>
        public CurrentBGMType currentBGMType = CurrentBGMType.NONE;

        /// <summary>
        /// Awake assigns this name to the object so that Instance can find it with GameObject.Find.
        /// </summary>
        protected static string lookupName = "SoundController";

        private static SoundController instance;

        public static SoundController Instance
        {
            get
            {
                // Cached after the first successful search. Returns null, without caching, while
                // no object has the lookup name.
                if (instance == null)
                {
                    var go = GameObject.Find(lookupName);
                    if (go == null)
                    {
                        return null;
                    }
                    instance = go.GetComponent<SoundController>();
                    return instance;
                }
                return instance;
            }
        }

        [SerializeField]
        private AudioSource bgm;
        [SerializeField]
        private AudioSource title;
        [SerializeField]
        private AudioSource gameOver;
        [SerializeField]
        private AudioSource button;
        [SerializeField]
        private AudioSource crystal;
        [SerializeField]
        private AudioSource ruby;
        [SerializeField]
        private AudioSource coin;
        [SerializeField]
        private AudioSource useCoin;
        [SerializeField]
        private AudioSource popup;
        [SerializeField]
        private AudioSource goodPopup;
        [SerializeField]
        private AudioSource levelUpPopup;
        [SerializeField]
        private AudioSource gotcha_1;
        [SerializeField]
        private AudioSource gotcha_2;
        [SerializeField]
        private AudioSource gotcha_effect;
        [SerializeField]
        private AudioSource levelUp;
        [SerializeField]
        private AudioSource adventureLevelUp;
        [SerializeField]
        private AudioSource score_new_record;
        [SerializeField]
        private AudioSource score_normal;
        [SerializeField]
        private AudioSource get_key;
        /// <summary>
        /// Pool used by PlayEffectByName; PlayEffectCurIdleCommon cycles through it in order.
        /// </summary>
        [SerializeField]
        private List<AudioSource> commonAudioSource;

        /// <summary>
        /// Clip cache keyed by the full effect name. Unity does not serialize Dictionary fields, so
        /// it starts empty each run and fills as names are requested.
        /// </summary>
        [SerializeField]
        private Dictionary<string, AudioClip> noneCachedSoundList = new Dictionary<string, AudioClip>();

        private bool isPlayingBGM;
        /// <summary>
        /// Index of the next pool source to use, kept between 0 and the pool size minus one by the
        /// modulo in PlayEffectCurIdleCommon.
        /// </summary>
        private int curIdleCommonIndex = 0;

        /// <summary>
        /// Renaming here makes the name match lookupName, whatever the object was called in the
        /// scene.
        /// </summary>
        void Awake()
        {
            gameObject.name = lookupName;
        }

        /// <summary>
        /// Clearing the static reference makes the next Instance access search again instead of
        /// returning a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Returns early when BGM is disabled in settings, or when the same type is already marked
        /// as playing, so repeated calls do not restart the track.
        /// </summary>
        public void PlayBGM(CurrentBGMType typeToUse)
        {
            if (ModelManager.Instance.SettingStorage.BGM == false)
            {
                return;
            }

            if (isPlayingBGM && typeToUse == currentBGMType)
            {
                return;
            }

            // State is updated before the switch, so NONE, which has no case, only marks music as
            // playing without starting a source.
            currentBGMType = typeToUse;
            isPlayingBGM = true;

            // Each case stops the other two tracks before playing its own, so switching types
            // never leaves two tracks running.
            switch (currentBGMType)
            {
                case CurrentBGMType.GAME_OVER:
                    title.Stop();
                    bgm.Stop();
                    gameOver.Play();
                    break;
                case CurrentBGMType.MAIN:
                    title.Stop();
                    gameOver.Stop();
                    bgm.Play();
                    break;
                case CurrentBGMType.TITLE:
                    bgm.Stop();
                    gameOver.Stop();
                    title.Play();
                    break;
            }

        }

        public void StopBGM()
        {
            // All three music tracks are stopped here.
            bgm.Stop();
            title.Stop();
            gameOver.Stop();
            // Resetting both fields lets the next PlayBGM start any type, including the one just
            // stopped.
            isPlayingBGM = false;
            currentBGMType = CurrentBGMType.NONE;
        }

        /// <summary>
        /// Two independent switches run here. Music types are handed to PlayBGM when BGM is
        /// enabled, and effect types play on their dedicated source when EffectSound is enabled. A
        /// type listed in neither switch does nothing.
        /// </summary>
        public void PlayEffect(SoundType soundType)
        {
            if (ModelManager.Instance.SettingStorage.BGM)
            {
                switch (soundType)
                {
                    case SoundType.GAME_OVER:
                        PlayBGM(CurrentBGMType.GAME_OVER);
                        break;
                    case SoundType.TITLE:
                        PlayBGM(CurrentBGMType.TITLE);
                        break;
                    case SoundType.MAIN:
                        PlayBGM(CurrentBGMType.MAIN);
                        break;
                }
            }

            if (ModelManager.Instance.SettingStorage.EffectSound)
            {
                // 재생
                switch (soundType)
                {
                    case SoundType.LEVEL_UP_POPUP:
                        levelUpPopup.Play();
                        break;
                    case SoundType.BUTTON:
                        button.Play();
                        break;
                    case SoundType.COIN:
                        coin.Play();
                        break;
                    case SoundType.CRYSTAL:
                        crystal.Play();
                        break;
                    case SoundType.GOOD_POPUP:
                        goodPopup.Play();
                        break;
                    case SoundType.GOTCHA_1:
                        gotcha_1.Play();
                        break;
                    case SoundType.GOTCHA_2:
                        gotcha_2.Play();
                        break;
                    case SoundType.LEVEL_UP:
                        levelUp.Play();
                        break;
                    case SoundType.NORMAL_POPUP:
                        popup.Play();
                        break;
                    case SoundType.RUBY:
                        ruby.Play();
                        break;
                    case SoundType.USE_COIN:
                        useCoin.Play();
                        break;
                    case SoundType.SCORE_NORMAL:
                        score_normal.Play();
                        break;
                    case SoundType.SCORE_NEW_RECORD:
                        score_new_record.Play();
                        break;
                    case SoundType.GET_KEY:
                        get_key.Play();
                        break;
                    case SoundType.GOTCHA_EFFECT:
                        gotcha_effect.Play();
                        break;
                    case SoundType.ADVENTURE_LEVELUP:
                        adventureLevelUp.Play();
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves the clip by name through the cache and plays it on the next pooled source.
        /// </summary>
        public void PlayEffectByName(string effectName)
        {
            var curAudioClip = GetEffectClip(effectName);

            PlayEffectCurIdleCommon(curAudioClip);
        }

        /// <summary>
        /// Stops every pooled source currently playing this clip. A name never played before is
        /// still loaded and cached by the lookup.
        /// </summary>
        public void StopEffectByName(string effectName)
        {
            var curAudioClip = GetEffectClip(effectName);

            if (curAudioClip != null)
            {
                foreach (var curAudioSource in commonAudioSource)
                {
                    if (curAudioSource.clip == curAudioClip && curAudioSource.isPlaying)
                    {
                        curAudioSource.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Stops all pooled sources, clears their clips and restarts the rotation at index 0.
        /// </summary>
        public void StopAllEffect()
        {
            foreach (var curAudioSource in commonAudioSource)
            {
                if (curAudioSource.isPlaying)
                {
                    curAudioSource.Stop();
                }
                curAudioSource.clip = null;
                curIdleCommonIndex = 0;
            }
        }

        /// <summary>
        /// Round robin over the pool: with three sources the index goes 0, 1, 2, 0, so a fourth
        /// effect started while the first still plays cuts the first off. A null clip or an empty
        /// pool plays nothing and leaves the index unchanged.
        /// </summary>
        private void PlayEffectCurIdleCommon(AudioClip audioClip)
        {
            if (ModelManager.Instance.SettingStorage.EffectSound == false)
            {
                return;
            }

            if (commonAudioSource.Count == 0)
            {
                Debug.LogWarning("Empty Common AudioSource");
                return;
            }

            if (audioClip != null)
            {
                var curAudioSource = commonAudioSource[curIdleCommonIndex];

                if (curAudioSource.isPlaying)
                {
                    curAudioSource.Stop();
                }

                curAudioSource.clip = audioClip;
                curAudioSource.Play();

                curIdleCommonIndex++;
                curIdleCommonIndex %= commonAudioSource.Count;
            }
        }

        /// <summary>
        /// Plays immediately; the zero delay skips the wait in the coroutine.
        /// </summary>
        public void PlayEffectIndependant(string effectName)
        {
            PlayEffectIndependant(0f, effectName);
        }

        /// <summary>
        /// The EffectSound setting is checked when this is called, not when the delay ends.
        /// </summary>
        public void PlayEffectIndependant(float delay, string effectName)
        {
            if (ModelManager.Instance.SettingStorage.EffectSound == false)
            {
                return;
            }

            StartCoroutine(PlayEffectIndependantCoroutine(delay, effectName));
        }

        /// <summary>
        /// The cache key is the full name, but only the part after the last '/' is loaded, so
        /// "ui/click" is loaded as "click" and stored under "ui/click". Whatever the load returns,
        /// including null, is stored, so each name is loaded at most once.
        /// </summary>
        private AudioClip GetEffectClip(string effectName)
        {
            if (noneCachedSoundList.ContainsKey(effectName))
            {
                return noneCachedSoundList[effectName];
            }

            // 캐시되지 않은것은 캐시에 추가한다. 
            var audioClip = ResourceManager.Instance.LoadSoundResource(effectName.Split('/').Last());
            noneCachedSoundList.Add(effectName, audioClip);

            return audioClip;
        }

        /// <summary>
        /// AudioSource.PlayClipAtPoint creates its own temporary source. These one-shots therefore
        /// bypass the pool and are not affected by StopEffectByName or StopAllEffect.
        /// </summary>
        private IEnumerator PlayEffectIndependantCoroutine(float delay, string effectName)
        {
            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }

            var tmpAudioClip = GetEffectClip(effectName);

            if (tmpAudioClip != null)
            {
                AudioSource.PlayClipAtPoint(tmpAudioClip, transform.position);
            }
        }
    }
}
