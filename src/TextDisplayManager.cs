using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows short error and notice lines, such as a blocked move or missing skill points. A new line
/// replaces the shown one and hides after displayDuration seconds.
/// </summary>
public class TextDisplayManager : MonoBehaviour
{
    public static TextDisplayManager manager;

    public Text errorText;
    public float displayDuration = 2f;

    private Coroutine hideErrorTextCO;

    void Awake()
    {
        if (manager == null)
        {
            manager = this;
        }
    }

    public void DisplayErrorText(string text)
    {
        if (hideErrorTextCO != null)
        {
            StopCoroutine(hideErrorTextCO);
        }

        errorText.text = text;
        errorText.gameObject.SetActive(true);
        hideErrorTextCO = StartCoroutine(HideErrorText());
    }

    private IEnumerator HideErrorText()
    {
        yield return new WaitForSeconds(displayDuration);

        errorText.gameObject.SetActive(false);
    }
}
