/*
 * Drives vertical movement on a cosine wave. ApplyMovement sets YSpeed to amplitude times cos(2π ·
 * timeCount / period) and restarts the wave each period. StartAI runs one tick at once.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AIBat : AIAvoidSuicide
    {
        [SerializeField]
        float period;

        [SerializeField]
        float amplitude;

        float timeCount = 0f;
        protected override void StartAI()
        {
            base.StartAI();
            RunningAI();
        }

        protected override void RunningAI()
        {
            base.RunningAI();
            
        }

        protected override void StopAI()
        {
            base.StopAI();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void ApplyMovement ()
        {
            base.ApplyMovement();
            if(timeCount >= period)
            {
                timeCount = 0f;
            }
            physics.YSpeed = amplitude * Mathf.Cos(timeCount / period * Mathf.PI * 2);
            // Below y = 4 the speed is forced to +amplitude and the wave restarts. With period 2,
            // the speed is +amplitude at 0 and −amplitude at 1.
            if(physics.transform.position.y < 4f)
            {
                physics.YSpeed = amplitude;
                timeCount = 0f;
            }
            timeCount += Time.deltaTime;
			
        }
    }

}
