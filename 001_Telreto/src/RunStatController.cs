using UnityEngine;
using Telreto.FxR;

/// <summary>
/// Singleton that is found by object name. Awake renames its GameObject to lookupName, so only one
/// object in the scene should carry this component.
/// </summary>
public class RunStatController : MonoBehaviour
{
    // Singleton member variable
    private static RunStatController instance;

    protected static string lookupName = "RunStatController";
    
    // Singleton instance accessor
    public static RunStatController Instance {
        get {
            // Lazy lookup
            if (instance == null) {
                // Note: Despite RunStatController is put in the same gameObject with ObjectPool which is a subclass from SpawnerPool(EZObjectPool)
                // Since ObjectPool compnent in EZObjectPool uses property "Instance" as its return,
                // Finally, we need to use GameObject.Find()
                GameObject controllerObject = GameObject.Find(lookupName);
                if (controllerObject == null) {
                    return null;
                }

                instance = controllerObject.GetComponent<RunStatController>();
                // The result is cached until OnDestroy clears it. The next access after that
                // searches the scene again.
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
}
