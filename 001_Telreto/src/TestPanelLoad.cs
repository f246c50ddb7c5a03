/*
 * On Start, when SceneLoadManager reports it has not worked before, logs a test-mode message and
 * opens the panel named in panelNameToLoad through GUIController.
 */
using UnityEngine;


using Telreto.FxR.Locale;
using Telreto.FxR.GUI;


public class TestPanelLoad : MonoBehaviour {

    [SerializeField]
    private string panelNameToLoad;

	// Use this for initialization
	void Start ()
    {
        if (SceneLoadManager.Instance.IsWorkedOnceBefore == false)
        {
            Debug.Log("TestPanelLoad:::Test Mode enabled.");
            GUIController.Instance.OpenEntityPage(panelNameToLoad, null );

         
        }
	}
	 
}
