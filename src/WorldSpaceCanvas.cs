/*
 * Keeps the first instance to wake in the static canvas field.
 */
using UnityEngine;

public class WorldSpaceCanvas : MonoBehaviour
{
    public static WorldSpaceCanvas canvas;
    private void Awake()
    {
        if (canvas == null)
        {
            canvas = this;
        }
    }
}
