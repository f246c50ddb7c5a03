/*
 * Finds its own component through the object named by lookupName and caches it until OnDestroy
 * clears it. Awake renames the holder object to that same name, so the lookup succeeds once this
 * component has woken.
 */
using UnityEngine;
using Telreto.FxR;

public class QuestVisualizationController : MonoBehaviour {

    // Singleton member variable
    private static QuestVisualizationController instance;
    
    private bool isInited = false;


    protected static string lookupName = "VisualizationController";

    // Singleton instance accessor
    public static QuestVisualizationController Instance{
        get {
            // Lazy lookup
            if(instance == null) { 
                // Returns null without caching when no object carries that name.
                GameObject controller = GameObject.Find(lookupName);
                if (controller == null) {
                    return null;
                }

                instance = controller.GetComponent<QuestVisualizationController>();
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

    // Use this for initialization
    private void Init() {
        if (isInited) {
            return;
        }
        
        // Init only flips isInited, so repeated calls do nothing further.
        isInited = true;
    }
    
}
