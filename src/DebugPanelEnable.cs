/*
 * Turns its object off when enabled unless the active scene's build index equals allowedScene and
 * demo mode, if on, is allowed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugPanelEnable : MonoBehaviour
{
    public int allowedScene;
    public bool allowedinDemoMode;

    void OnEnable()
    {
        if (SceneManager.GetActiveScene().buildIndex != this.allowedScene || (!this.allowedinDemoMode && GameManager.manager.b_demoMode))
        {
            this.gameObject.SetActive(false);
        }
    }
}
