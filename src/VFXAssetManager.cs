/*
 * Singleton holder that loads every GameObject under Resources VFX/Blood into a shared static
 * array when it wakes.
 */
using UnityEngine;

public class VFXAssetManager : MonoBehaviour
{
    public static GameObject[] bloodPrefabs;
    public static VFXAssetManager manager;
    
    private void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
        else if (manager != null)
        {
            Destroy(gameObject);
        }
        
        bloodPrefabs = Resources.LoadAll<GameObject>("VFX/Blood");
    }
}
