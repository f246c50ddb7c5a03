/*
 * Each frame, sets the panel's clip width from the screen width scaled into UIRoot units, less
 * cutXSize. When the width changes, it moves the wrapper to keep the clip area aligned. MovedOnce
 * is raised on the first Update only, whether or not the clip range changed.
 */
using UnityEngine;
using System;

public class UIPanelClipAreaWidthStrech : MonoBehaviour {
    public Camera UiCamera;
    public UIPanel Panel;
    public UIRoot Root;

    [SerializeField] float cutXSize;

    Vector3 originalPosition; // target

    [SerializeField] GameObject wrapper; // adjust position for clip range mean value

    bool moved;


    float originalSize = 1136f;

    // Use this for initialization
    void Start() {
        if (UiCamera == null) UiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        Root = NGUITools.FindInParents<UIRoot>(gameObject);


        // Only the y and z of the wrapper's starting position are kept; x is recomputed each time
        // the clip range changes.
        originalPosition = wrapper.transform.localPosition;
    }

    void Update() {
        UpdateClipArea();
    }

    private void UpdateClipArea() {
        // Whether the size scaling will happen proportionally
        float scaleByWidth = Root != null ? (float)Root.manualHeight / Screen.height : 1.0f;

        // Screen size calculation
        float screenWidth = Screen.width * scaleByWidth;

        Vector4 cr = Panel.clipRange;

        // Example: screen height equal to manualHeight, width 1136 and cutXSize 100 give 568 + 568
        // - 100 = 1036, and the wrapper x becomes 568 - 518 = 50.
        cr.z = screenWidth / 2f + originalSize / 2f - cutXSize;

        if (Panel.clipRange != cr) {
            Panel.clipRange = cr;

            // Change position of Wrapper
            wrapper.transform.localPosition = new Vector3(screenWidth / 2f - cr.z / 2f, originalPosition.y, originalPosition.z);
        }

        // moved limits the event to a single raise for this component's lifetime.
        if(!moved) {
            if(MovedOnce != null) {
                MovedOnce();
            }

            moved = true;
        }
    }

    public event Action MovedOnce;
    
}
