/*
 * One combo score tier read from a decoded JSON table: a combo of at least Condition earns the
 * Multipler value. Missing keys or a null table leave the field at 0.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BlitzScoreMultiplier {
    [SerializeField] float multiplier;
    [SerializeField] int condition;

    public BlitzScoreMultiplier(Hashtable table) {
        if (table != null) {
            if (table.ContainsKey("Multiplier"))
                multiplier = (float)((double)(table["Multiplier"]));
            if (table.ContainsKey("Condition"))
                condition = (int)((double)(table["Condition"]));
        }
    }

    public float  Multipler {
        get  {
            return multiplier;
        }
    }

    public int  Condition {
        get  {
            return condition;
        }
    }
}
