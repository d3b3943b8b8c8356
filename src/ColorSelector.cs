/*
 * Publishes the inspector-assigned theme through a static field on Awake.
 */
using UnityEngine;

public class ColorSelector : MonoBehaviour
{
    [SerializeField] private ColorTheme colorsRef;
    public static ColorTheme colors;

    private void Awake()
    {
        colors = colorsRef;
    }
}
