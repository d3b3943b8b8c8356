/*
 * Loads the scene with the given build index when the object's collider is clicked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TeleportOnClick : MonoBehaviour
{
    public int sceneIndex;

    private void OnMouseDown()
    {
        SceneManager.LoadScene(this.sceneIndex);
    }
}
