/*
 * Controls a result screen that ignores accept presses for one second after opening. The first
 * accepted press hides the first scene, removes the tutorial award object and opens the result
 * page. After isSecond is set, later presses do nothing. The accept handler is added to the
 * private event only when a tutorial award exists, and it is removed on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ResultController : ControllerBase
    {
        /// <summary>
        /// False until EnablerCoroutine has waited one second; accept presses before then are
        /// ignored.
        /// </summary>
        private bool isEnabled;
        [SerializeField]
        private GameObject scene1; // 1페이지
        [SerializeField]
        private string resultPopupPath;
        [SerializeField]
        private string popupPath;
	
        private bool isSecond; // 두번째 연출 들어갔냐 안들어갔냐

        private event System.Action OnAcceptButtonPressedEvent;
        
        private void Start()
        {
        
        }
		
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

			StartCoroutine(EnablerCoroutine());

			if(ModelManager.Instance.GamePlayStorage.TutorialAward != null)
			{
				OnAcceptButtonPressedEvent += OnAcceptButtonPressed; 	
			}
        }

        protected override void OnDestroy()
        {
			base.OnDestroy();

			OnAcceptButtonPressedEvent -= OnAcceptButtonPressed;
        }
        
        private IEnumerator EnablerCoroutine()
        {
            yield return new WaitForSeconds(1f);
            isEnabled = true;
        }

        public void OnAcceptButtonPressed()
        {
            if (isEnabled) {
                if (isSecond) { // 두번째 연출이 끝났을 경우.
                } else {
                    // Starts the one-second wait again, although once isSecond is set the press is
                    // ignored anyway.
                    StartCoroutine(EnablerCoroutine());

                    scene1.SetActive(false);

                    DestroyWorldModel();

                    GUIController.Instance.OpenEntityPage(resultPopupPath, null);

                    isSecond = true;
                }
            } else {
                
            }
        }
		
        private void DestroyWorldModel()
        {		
			if(ModelManager.Instance.GamePlayStorage.TutorialAward != null)
			{
				Destroy(ModelManager.Instance.GamePlayStorage.TutorialAward.gameObject);
				// The reference is cleared so the award is not destroyed a second time.
				ModelManager.Instance.GamePlayStorage.TutorialAward = null;
			}
        }
    }

}
