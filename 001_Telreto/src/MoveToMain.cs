/*
 * Waits one second, then fades the vertex colors from opaque white to transparent black over
 * fadeOutDuration seconds. When goToMainAction is set, it then asks SceneLoadManager to load the
 * out-game scene. The wait and fade are skipped only when the loaded level is "Intro" and the
 * locale is ja_JP.
 */
using System.Collections;
using Telreto.FxR;
using UnityEngine;

public class MoveToMain : MonoBehaviour
{
    [SerializeField]
    private GameObject logo;
    [SerializeField]
    private float fadeOutDuration;
    [SerializeField]
    private VertextColorSetter colorSetter;
    [SerializeField]
    private bool goToMainAction;

    #region Unity Functions

    private void Start()
    {
        // The coroutine starts once per enabled instance, so the scene change follows the fade.
        StartCoroutine( MoveMainAndFade( fadeOutDuration ) );
    }

    #endregion

    #region Private Functions

    private IEnumerator MoveMainAndFade(float duration)
    {
        if (Application.loadedLevelName != "Intro" || !Telreto.FxR.LocalizationManager.Instance.IsLocaleType(Telreto.FxR.Locale.LocaleType.ja_JP))
        {
            yield return new WaitForSeconds( 1f );
            colorSetter.AnimateColor( new Color( 1f, 1f, 1f, 1f ),
                new Color( 0f, 0f, 0f, 0f ), duration );
            // Waiting the full duration lets the fade finish before any scene load starts.
            yield return new WaitForSeconds(duration);

        }
        if (goToMainAction)
        {
            SceneLoadManager.Instance.LoadOutGame();
        }
    }

    #endregion
}
