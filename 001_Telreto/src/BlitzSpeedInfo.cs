/*
 * One blitz speed level read from a decoded JSON table. Condition is the progress total that
 * unlocks it, TargetSpeed is the speed passed to the speed controller, and Duration is the
 * acceleration time. Missing keys or a null table leave 0.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BlitzSpeedInfo {
    [SerializeField] float targetSpeed;
    [SerializeField] float duration;
    [SerializeField] int condition;

    public BlitzSpeedInfo(Hashtable table) {
        if (table != null) {
            if (table.ContainsKey("TargetSpeed"))
                targetSpeed = (float)((double)(table["TargetSpeed"]));
            if (table.ContainsKey("Duration"))
                duration = (float)((double)(table["Duration"]));
            if (table.ContainsKey("Condition"))
                condition = (int)((double)(table["Condition"]));
        }
    }

    public float  TargetSpeed {
        get  {
            return targetSpeed;
        }
    }

    public float  Duration {
        get  {
            return duration;
        }
    }

    public int  Condition {
        get  {
            return condition;
        }
    }
}
