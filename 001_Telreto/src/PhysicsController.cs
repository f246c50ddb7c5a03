using UnityEngine;

/// <summary>
/// Holds the scene's gravity and abyss height. Awake renames the object to lookupName so Instance
/// can find it.
/// </summary>
public class PhysicsController : MonoBehaviour
{
    // Singleton member variable
    private static PhysicsController instance;
    
    [SerializeField]
    private float gravityConstant = 210.0f;
    
    [SerializeField]
    private float abyssHeight = -300.0f;

    protected static string lookupName = "PhysicsController";
    
    // Singleton instance accessor
    public static PhysicsController Instance {
        get {
            // Lazy lookup
            if (instance == null) {
                // Note: Despite PhysicsController is put in the same gameObject with ObjectPool which is a subclass from SpawnerPool(EZObjectPool)
                // Since ObjectPool compnent in EZObjectPool uses property "Instance" as its return,
                // Finally, we need to use GameObject.Find()
                GameObject controllerObject = GameObject.Find(lookupName);
                if (controllerObject == null) {
                    return null;
                }

                instance = controllerObject.GetComponent<PhysicsController>();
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

    public float GravityContant {
        get {
            // The multiplier is scaled by Earth gravity and negated. With the default of 210 this
            // gives -2058 on y.
            return -9.8f * gravityConstant;
        }
    }

    public float AbyssHeight {
        get {
            return abyssHeight;
        }
    }
}
