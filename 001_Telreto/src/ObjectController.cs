/*
 * Spawns pooled actors from named prefab entries and places each at a spawn offset picked by its
 * physics layer. It despawns them back into the same pool, reports whether an actor has crossed
 * the left, right or bottom dead zones, and can snap pooled actors vertically to a new ground
 * line. A lazy Init at the head of each public method resolves the prefab list, layer indexes and
 * bottom bound, so these calls work even before Start runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectController : MonoBehaviour
{
    // Singleton member variable
    private static ObjectController instance;
    
    // Spawn point variables
    public Vector3 heroSpawnPosition;
    public Vector3 enemySpawnPosition;
    public Vector3 propSpawnPosition;
    public Vector3 barrierSpawnPosition;
    public Vector3 boxSpawnPosition;
    public Vector3 graveSpawnPosition;

    protected static string lookupName = "ObjectController";
    
    // Singleton instance accessor
    public static ObjectController Instance {
        // The cached instance is found by object name, which works only after Awake has renamed
        // the holder to lookupName. With no such object it returns null without caching, and
        // OnDestroy clears the cache so a later scene looks it up again.
        get {
            // Lazy lookup
            if (instance == null) {
                // Note: Despite ObjectController is put in the same gameObject with ObjectPool which is a subclass from SpawnerPool(EZObjectPool)
                // Since ObjectPool compnent in EZObjectPool uses property "Instance" as its return,
                // Finally, we need to use GameObject.Find()
                GameObject controllerObject = GameObject.Find(lookupName);
                if (controllerObject == null) {
                    return null;
                }

                instance = controllerObject.GetComponent<ObjectController>();
                return instance;
            }
            
            return instance;
        }
    }
    
    // Awake is called when script is being loaded
    void Awake() {
        this.gameObject.name = lookupName;
    }
    
    void OnDestroy() {
        instance = null;
    }
    
    public float LeftDeadPositionX {
        get {
            return leftDeadPositionX;
        }
    }
    
    public float RightDeadPositionX {
        get {
            return rightDeadPositionX;
        }
    }
    
    public float BottomDeadPositionY {
        get {
            return bottomDeadPositionY;
        }
    }
    
    // DropItemSpawner property
    public Telreto.FxR.DropItemSpawner DropItemSpawner {
        get {
            return dropItemSpawner;
        }
    }

    // ActorPool property
    public SpawnPool ActorPool {
        get {
            return actorPool;
        }
    }
    
    // Dead zones
    [SerializeField]
    private float leftDeadPositionX = -36f;
    [SerializeField]
    private float rightDeadPositionX = 36f;
    /// <summary>
    /// Init replaces this bottom bound with PhysicsController's AbyssHeight plus 5; e.g. the
    /// default abyss of -300 gives -295. The left and right bounds keep their serialized values.
    /// </summary>
    [SerializeField]
    private float bottomDeadPositionY = -16f;
    
    public float BuoyantMiddleHeight = 6.5f;
    public float BuoyantHighHeight = 10.0f;
    public float BuoyantLowHeight = 3.0f;
    public float BuoyantLow2Height = 4.5f;
    public float BuoyantMiddle2Height = 8.0f;
    public float BuoyantHigh2Height = 11.5f;
    
    /// <summary>
    /// Prefab names that AddObjectActor refuses to spawn once ScoreModel.RevivalUse is above zero.
    /// </summary>
    [SerializeField]
    private List<string> ignoredAfterLife = new List<string>();

    [SerializeField]
    private SpawnPool actorPool;
    private ObjectPrefabLinks prefabLink;
    
    [SerializeField]
    private Telreto.FxR.DropItemSpawner dropItemSpawner;
    
    void Start() {
        Init();
    }

    /// <summary>
    /// Runs its body once, so every public method can call it in any order. It needs
    /// PhysicsController.Instance to exist and an ObjectPrefabLinks component on this same object.
    /// </summary>
    private void Init() {
        if (isInited) {
            return;
        }
        
        isInited = true;
        
        bottomDeadPositionY = PhysicsController.Instance.AbyssHeight + 5.0f;
        prefabLink = this.GetComponent<ObjectPrefabLinks>();
        
        // Layer indexes
        heroLayer = LayerMask.NameToLayer("Hero");
        // LayerMask.NameToLayer returns -1 for an unknown name, and no object's layer equals -1,
        // so a missing layer only disables its spawn-offset branch.
        enemyLayer = LayerMask.NameToLayer("Enemy");
        propLayer = LayerMask.NameToLayer("Item");
        barrierLayer = LayerMask.NameToLayer("Barrier");
        boxLayer = LayerMask.NameToLayer("Box");
    }
    
    private int heroLayer;
    private int enemyLayer;
    private int propLayer;
    private int barrierLayer;
    private int boxLayer;
    private bool isInited;
    
    /// <summary>
    /// Spawns the first prefab entry named Totem at graveSpawnPosition, without the revival filter
    /// or layer choice that AddObjectActor applies.
    /// </summary>
    public ObjectActor AddTotemObject() {
        Init();
        
        var prefabPair = prefabLink.prefabsList.Find(n => n.name == "Totem");
        if (prefabPair != null) {
            Transform prefab = prefabPair.prefab;
            if (prefab != null) {
                Transform actorTransform = actorPool.Spawn(prefab);
                if (actorTransform == null) {
                    return null;
                }
                
                actorTransform.position = actorPool.transform.position;
                actorTransform.localPosition = graveSpawnPosition;
          
                if (actorTransform != null) {
                    return actorTransform.GetComponentInChildren<ObjectActor>();
                }
            }
        }
        
        return null;
    }

    /// <summary>
    /// Returns the ObjectActor of a freshly spawned prefab, or null when the name is filtered, has
    /// no entry or prefab, or the pool cannot spawn.
    /// </summary>
    public ObjectActor AddObjectActor(string nameToLoad) {
        Init();
        
        // Revival mission
        if (ScoreController.Instance.ScoreModel.RevivalUse > 0 && ignoredAfterLife.Contains(nameToLoad)) {
            return null;
        }
        
        // Find the object pair and spawn it
        var prefabPair = prefabLink.prefabsList.Find(n => n.name == nameToLoad);
        if (prefabPair != null) {
            Transform prefab = prefabPair.prefab;
            if (prefab != null) {
                Transform actorTransform = actorPool.Spawn(prefab);
                if (actorTransform == null) {
                    return null;
                }
                
                actorTransform.position = actorPool.transform.position;
                // The offset is picked by the spawned object's layer, tested in the order enemy,
                // item, barrier, hero, box. For example, an Item-layer object gets
                // propSpawnPosition, and an object on any other layer keeps the pool position set
                // above.
                if (actorTransform.gameObject.layer == enemyLayer) {
                    actorTransform.localPosition = enemySpawnPosition;
                } else if (actorTransform.gameObject.layer == propLayer) {
                    actorTransform.localPosition = propSpawnPosition;
                } else if (actorTransform.gameObject.layer == barrierLayer) {
                    actorTransform.localPosition = barrierSpawnPosition;
                } else if (actorTransform.gameObject.layer == heroLayer) {
                    actorTransform.localPosition = heroSpawnPosition;
                } else if (actorTransform.gameObject.layer == boxLayer) {
                    actorTransform.localPosition = boxSpawnPosition;
                }
          
                if (actorTransform != null) {
                    return actorTransform.GetComponentInChildren<ObjectActor>();
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Reports true only for a live actor whose y is strictly below bottomDeadPositionY; with a
    /// bound of -295, y = -296 is dead and y = -295 is not. Null or dying actors give false.
    /// </summary>
    public bool ReachedYDeadZone(ObjectActor actor) {
        Init();
        
        if (actor != null) {
            if (actor.IsDying) {
                return false;
            }
                
            // When reached bottom
            if (actor.transform.position.y < bottomDeadPositionY) {
                return true;
            }
        
        }
        
        return false;
    }
    
    /// <summary>
    /// Applies the same test on x against both side bounds: with the defaults, x = -36.5 or 36.5 is
    /// dead, while exactly ±36 is still inside.
    /// </summary>
    public bool ReachedXDeadZone(ObjectActor actor) {
        Init();
        
        if (actor != null) {
            if (actor.IsDying) {
                return false;
            }
                
            // When reached right or left
            if (actor.transform.position.x < leftDeadPositionX) {
                return true;
            }
            if (actor.transform.position.x > rightDeadPositionX) {
                return true;
            }
        
        }
        
        return false;
    }

    public void RemoveObjectActor(ObjectActor actor) {
        Init();
        
        // After removal, the object gets inactive
        if (actor != null) {
            actorPool.Despawn(actor.transform);
        }
    }
    
    // Set all actors to the y position
    public void SetActorsHeight(float inputY) {
        Init();
        
        // Walks every transform the pool enumerates and moves it so its collider bottom sits on
        // inputY. Objects without ObjectPhysics and objects on a wall are left alone.
        foreach (Transform actorTransform in actorPool) {
            float relativeY = 0.0f;
            var objectPhysics = actorTransform.GetComponent<ObjectPhysics>();
            
            // Obtain relative offset according to its collider bottom position
            if (objectPhysics != null) {
                // relativeY is the pivot height above the collider's bottom centre, so inputY +
                // relativeY is the pivot height that puts the bottom exactly at inputY.
                relativeY += (actorTransform.transform.position.y - objectPhysics.BottomCenter.y);
            }

            float newY = inputY + relativeY;

            if (objectPhysics == null) {
                continue;
            }

            // Keep if the object is on wall
            if (objectPhysics.IsOnWall) {
                continue;
            }

            // Example: inputY 2, pivot y 5 and collider bottom y 4 give relativeY 1 and newY 3. A
            // buoyant object moves to 3 + 6.5 = 9.5 with the default middle height, while a
            // grounded one stays at 5, because Max never lowers it.
            if (objectPhysics.IsBuoyant) {
                actorTransform.transform.position = new Vector3(actorTransform.transform.position.x, newY + BuoyantMiddleHeight, actorTransform.transform.position.z);
            } else {
                // Clamped with original Y
                actorTransform.transform.position = new Vector3(actorTransform.transform.position.x, Mathf.Max(actorTransform.transform.position.y, newY), actorTransform.transform.position.z);
            }
        }
    }
}
