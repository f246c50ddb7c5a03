/*
 * Spawns drop-item actors through the drop item spawner on top of ActionAddActor's firing.
 * SetDropItemInfo can fix a named item for the first burst. Later bursts, and the first burst when
 * random spawning is on, pick a random item of dropItemType. Names containing "Ruby" go through a
 * coroutine that spawns RubyCoefficient staggered copies instead of one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;


public class ActionAddItemActor : ActionAddActor {
    [SerializeField]
    bool forLooting;
    [SerializeField]
    DropItemType dropItemType;

    private string dropItemName;
    /// <summary>
    /// Seconds between consecutive rubies spawned by one RubyFireCoroutine.
    /// </summary>
    const float rubyFireInterval = 0.05f;

    /// <summary>
    /// Both default to true, so without SetDropItemInfo every burst spawns random items of
    /// dropItemType.
    /// </summary>
    bool shouldRandomSpawn = true;
    bool isSpawnAvail = true;

    // Use this for initialization
    // override mode
    protected override void Init() {
        if(isInited) {
            return;
        }

        isInited = true;

        // Set once per instance, since isInited stops repeat calls before this line.
        speedModifiers = ObjectController.Instance.DropItemSpawner.SpeedModification(dropItemType);

        base.Init();
    }

    protected override void Fire() {
        int RubyMultiplier = ModelManager.Instance.SettingStorage.RubyCoefficient;
        for(int i = 0; i < multishotAmount; i++) {
            ObjectActor spawnedObject;

            string currentName = AskGenerateActorName();


            if(currentName.Contains("Ruby")) {
                // Each shot passes a starting index of i times RubyCoefficient; e.g. 3 shots with
                // a coefficient of 4 give generateActor indices 0–3, 4–7 and 8–11.
                StartCoroutine(RubyFireCoroutine(currentName, i * RubyMultiplier));
            } else {
                spawnedObject = ObjectController.Instance.DropItemSpawner.SpawnObject(currentName);
                generateActor(spawnedObject, i);
            }
        }

        // Once the burst is counted, later name lookups are random even when a fixed name was set.
        savedBurstAmount++;
    }

    IEnumerator RubyFireCoroutine(string actorName, int cnt) {
        for(int i = 0; i < ModelManager.Instance.SettingStorage.RubyCoefficient; i++) {
            ObjectActor rubyActor = ObjectController.Instance.DropItemSpawner.SpawnObject(actorName);
            generateActor(rubyActor, cnt + i);
            yield return new WaitForSeconds(rubyFireInterval);
        }
    }

    public void SetDropItemInfo(bool isAvail, bool randomSpwan, string dropItemName) {
        // Info is accepted only for looting actions or for BOX drops given a non-empty name;
        // otherwise the call is ignored and the earlier settings stay.
        if(forLooting || (!string.IsNullOrEmpty(dropItemName) && dropItemType == DropItemType.BOX)) {
            isSpawnAvail = isAvail;
            shouldRandomSpawn = randomSpwan;
            this.dropItemName = dropItemName;
        }
    }

    /// <summary>
    /// Same selection rule as AskGenerateActorName, but returns the spawned actor, or null when
    /// spawning is off.
    /// </summary>
    protected override ObjectActor AskGenerateObjectActor() {
        if(isSpawnAvail) {
            if(savedBurstAmount == 0) {
                if(shouldRandomSpawn) {
                    return ObjectController.Instance.DropItemSpawner.SpawnObjectRandom(dropItemType);
                } else {
                    return ObjectController.Instance.DropItemSpawner.SpawnObject(dropItemName);                    
                }
            } else {
                return ObjectController.Instance.DropItemSpawner.SpawnObjectRandom(dropItemType);
            }
        } else {
            return null;
        }
    }

    protected string AskGenerateActorName() {
        if(isSpawnAvail) {
            if(savedBurstAmount == 0) {
                if(shouldRandomSpawn) {
                    return ObjectController.Instance.DropItemSpawner.GetObjectRandomName(dropItemType);
                } else {
                    return dropItemName;
                }
            } else {
                return ObjectController.Instance.DropItemSpawner.GetObjectRandomName(dropItemType);
            }
        } else {
            return string.Empty;
        }
    }
}
