/*
 * Destroys this object's parent when this object is destroyed, so the two go together.
 */
using UnityEngine;

public class OnDestroyParent : MonoBehaviour {
    
    private void OnDestroy() {
        Destroy(gameObject.transform.parent.gameObject);
    }
}
