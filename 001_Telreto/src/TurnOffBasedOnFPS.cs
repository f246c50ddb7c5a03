/*
 * Deactivates its GameObject at Start, or in any later frame, once PerformanceManager reports its
 * serialized priority unavailable; with no PerformanceManager instance it stays active.
 */
using UnityEngine;

public class TurnOffBasedOnFPS : MonoBehaviour {

    [SerializeField]
    int priority;

    public void Start()
    {
        if (PerformanceManager.Instance != null &&
            !PerformanceManager.Instance.CheckAvail(priority))
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        if (PerformanceManager.Instance != null &&
            !PerformanceManager.Instance.CheckAvail(priority))
        {
            this.gameObject.SetActive(false);
        }
    }


}
