/*
 * Holds the icon and text that a hit splash shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitSplashController : MonoBehaviour
{
    public Image icon;
    public Text displayText;
}
