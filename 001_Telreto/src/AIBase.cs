/*
 * Runs a periodic AI tick. Setting IsAvail to true fills in the actor and physics components once
 * and calls StartAI, and setting it to false calls StopAI. While enabled, Update calls RunningAI.
 * Subclasses override these empty hooks and share the protected actor and physics references.
 */
using UnityEngine;

public class AIBase : MonoBehaviour {
    [SerializeField]
    protected ObjectActor actor;
    [SerializeField]
    protected ObjectPhysics physics;
    bool isInited;

    [SerializeField]
    bool isAvail;
    public bool IsAvail { get { return isAvail; }
        set {
            // The hooks run only on a real change of state, so assigning the current value again
            // starts or stops nothing. isAvail is written after the hook has run.
            if(!isAvail && value)
            {
                Init();
                StartAI();

            } else if(isAvail && !value)
            {
                Init();
                StopAI();

            }
            isAvail = value;
        } }

    float updatePassed = 0f;
    [SerializeField]
    float updatePeriod = 0.3f;

    protected virtual void Update()
    {
        if (isAvail)
        {
            // A period of zero ticks every frame. Otherwise, with 0.3, RunningAI runs on the first
            // frame where the summed time exceeds 0.3, and any time past that is dropped.
            if (updatePeriod != 0f)
            {
                updatePassed += Time.deltaTime;
                if (updatePassed > updatePeriod)
                {
                    RunningAI();
                    updatePassed = 0f;
                }
            } else
            {
                RunningAI();
            }

        }
    }

    protected void Init()
    {
        // Only references left empty in the inspector are looked up, and only once per instance.
        if (isInited)
            return;
        isInited = true;
        if(actor == null)
        {
            actor = GetComponent<ObjectActor>();
        }
        if(physics == null)
        {
            physics = GetComponent<ObjectPhysics>();
        }
    }

    protected virtual void StartAI()
    {

    }

    protected virtual void RunningAI()
    {

    }

    protected virtual void StopAI()
    {

    }
}
