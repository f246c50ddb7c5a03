/*
 * Lets the default API server URL be edited on screen, written back on each GUI pass, before a
 * button loads the Intro scene.
 */
using UnityEngine;

public class ServerSelect : MonoBehaviour {

    void OnGUI()
    {
        Telreto.FxR.Api.ApiManager.Instance.DefaultServerUrl = GUI.TextArea(new Rect(100, 100, 300, 50), Telreto.FxR.Api.ApiManager.Instance.DefaultServerUrl);
        if (GUI.Button(new Rect(100, 200, 100, 100), "Start Game"))
        {
            Application.LoadLevel("Intro");
        }
    }
}
