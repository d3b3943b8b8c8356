/*
 * Holds the two UI rect transforms that one skill tree line connects.
 */
using UnityEngine;

public class GUILineController : MonoBehaviour
{
    public RectTransform from;
    public RectTransform to;
}
