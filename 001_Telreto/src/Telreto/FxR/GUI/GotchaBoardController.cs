/*
 * Lays out a gotcha board with one platform prefab per entry in itemVectors, and fills the
 * platforms with models from GotchaStorage for the board's class. MakePlatforms builds the
 * platforms once until ClearItem destroys them, then sets bases and models. The Match methods
 * apply ranks and previews from a model list, with the last platform reserved for the item at the
 * board's special index. SetBling and the bling coroutine switch highlights on the board sprite
 * and its platforms.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
    public class GotchaBoardController : ControllerBase
    {
        [SerializeField]
        private string boardclass;
        [SerializeField]
        private Transform platformPrefab;
        [SerializeField]
        private List<Vector3> itemVectors;

        public string BoardClass
        {
            get { return boardclass; }
        }

        /// <summary>
        /// GotchaController.cs에 박힌 순서
        /// </summary>
        public int BoardIndex
        {
            // This is the same GetSpecial value that MatchSpecialItems uses as its index into the
            // item list.
            get { return GotchaController.GetSpecial(boardclass); }
        }

        public List<Vector3> ItemVectors
        {
            get { return itemVectors; }
        }


        [SerializeField]
        private List<GotchaPlatform> gotchaPlatformList = new List<GotchaPlatform>();

        private bool didAlreadyMakePlatforms = false;
        private string currentSpriteName = string.Empty;
        [SerializeField]
        private UISprite spriteToUse;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            // The base sprite name is captured here so SetBling can append "_B" and later restore
            // it.
            currentSpriteName = spriteToUse.spriteName;
        }


        protected override void OnDestroy()
        {

        }

        public void MakePlatforms()
        {
            // Platforms are created once, and again after ClearItem. Later calls only re-apply the
            // base and models to the platforms that already exist.
            if (!didAlreadyMakePlatforms)
            {
                for (int i = 0; i < itemVectors.Count; ++i)
                {
                    Transform tmp = Instantiate(platformPrefab) as Transform;
                    tmp.parent = transform;
                    tmp.transform.localScale = new Vector3(1f, 1f, 1f);
                    tmp.transform.localPosition = itemVectors[i];
                    gotchaPlatformList.Add(tmp.GetComponentInChildren<GotchaPlatform>());
                }
                didAlreadyMakePlatforms = true;
            }

            SetBase(boardclass);
            SetGotchaModel(boardclass);
        }
        
        public void MatchGotchaItems(List<GotchaModel> t)
        {
            for (int i = 0; i < t.Count; ++i)
            {
                // Items map one to one onto platforms, so t must not hold more entries than
                // gotchaPlatformList.
                gotchaPlatformList[i].SetRank(t[i].GetRank());
                gotchaPlatformList[i].SetPreview(t[i].GotchaType, t[i]);
            }
        }

        public void MatchSpecialItems(List<GotchaModel> t)
        {
            int specialPos = GotchaController.GetSpecial(boardclass);
            // The last platform always shows t[specialPos], whatever its position in t.
            gotchaPlatformList[gotchaPlatformList.Count - 1].SetRank(t[specialPos].GetRank());
            gotchaPlatformList[gotchaPlatformList.Count - 1].SetPreview(t[specialPos].GotchaType, t[specialPos]);
            SetGotchaModel(t[specialPos], gotchaPlatformList.Count - 1);
        }

        public void SetBase(string boardclass)
        {
            // This reads child platforms from the hierarchy, not gotchaPlatformList, so at least
            // itemVectors.Count of them must exist.
            GotchaPlatform[] t = gameObject.GetComponentsInChildren<GotchaPlatform>();
            for (int i = 0; i < this.itemVectors.Count; ++i)
            {
                t[i].SetBase(boardclass);
            }
        }

        public void SetGotchaModel(string boardclass)
        {
            GotchaPlatform[] gp = gameObject.GetComponentsInChildren<GotchaPlatform>();
            List<GotchaModel> gm = null;

            if (ModelManager.Instance.GotchaStorage != null)
            {
                gm = ModelManager.Instance.GotchaStorage[boardclass];
            }

            // With no storage or no entry for the class, the platform models are left as they are.
            if (gm == null)
            {
                return;
            }

            for (int i = 0; i < gm.Count; ++i)
            {
                gp[i].SetGotchaModel = gm[i];
            }
        }

        public void SetGotchaModel(GotchaModel gotcha, int target)
        {
            GotchaPlatform[] gp = gameObject.GetComponentsInChildren<GotchaPlatform>();

            gp[target].SetGotchaModel = gotcha;
        }

        public void ClearItem()
        {
            while (transform.childCount > 0)
            {
                Transform selected = transform.GetChild(0);
                // Destroy is deferred to the end of the frame, so detaching first is what makes
                // childCount drop and lets the loop end.
                selected.parent = null;
                Destroy(selected.gameObject);
            }
            gotchaPlatformList.Clear();
            // Clearing the flag lets the next MakePlatforms build a new set of platforms.
            didAlreadyMakePlatforms = false;
        }

        public void SetBling(bool enable)
        {
            if (enable)
            {
                // Enabling appends "_B" to the base name captured at Init, and disabling restores
                // that base name.
                spriteToUse.spriteName = currentSpriteName + "_B";
            }
            else {
                spriteToUse.spriteName = currentSpriteName;
            }

            foreach (GotchaPlatform temp in gotchaPlatformList)
            {
                temp.SetBling(enable);
            }
        }

        public void StartBlingAnimation(int target, int times)
        {
            StartCoroutine(DoBlingAnimationCoroutine(target, times));
        }

        private int currentAnimationIndex = 0;
        IEnumerator DoBlingAnimationCoroutine(int target, float times)
        {
            int shown = 0;
            // The highlight starts two platforms ahead of the target and wraps back by 4 past the
            // end. For example, with 8 platforms, target 6 gives 8, which becomes 4.
            currentAnimationIndex = target + 2;
            if(currentAnimationIndex > gotchaPlatformList.Count - 1)
            {
                currentAnimationIndex -= 4;
            }

            while (true)
            {
                foreach (GotchaPlatform temp in gotchaPlatformList)
                {
                    temp.SetBling(false);
                }

                gotchaPlatformList[currentAnimationIndex].SetBling(true);
                // The loop stops only after more than times steps, with the highlight on the
                // target. For example, with 8 platforms, target 1 and times 5, the highlight moves
                // 3,4,5,6,7,0 and stops on 1 when shown is 6.
                if(shown > times && target == currentAnimationIndex)
                {
                    break;
                }

                currentAnimationIndex++;
                if(currentAnimationIndex > gotchaPlatformList.Count - 1)
                {
                    currentAnimationIndex = 0;
                }
                
                // Each step lasts 0.1 seconds.
                yield return new WaitForSeconds(0.1f);
                shown++;
            }

            // The final highlight is held for one second, then every platform is cleared.
            yield return new WaitForSeconds(1f);

            foreach (GotchaPlatform temp in gotchaPlatformList)
            {
                temp.SetBling(false);
            }
        }

    }
}
