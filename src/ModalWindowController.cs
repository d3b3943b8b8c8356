/*
 * Shows a modal window with a title, an optional prompt and one or two buttons, filled from a
 * ModalData that the caller builds. ShowModal rewires the buttons for each call, and ClosePanel
 * hides the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalData
{
    public string title;
    public string prompt;
    public ButtonData buttonData1;
    public ButtonData buttonData2;
}

public class ButtonData
{
    public string title;
    public UnityAction function;
}

public class ModalWindowController : MonoBehaviour
{
    public static ModalWindowController controller;

    public GameObject ModalWindow;
    public Text title;
    public Text prompt;

    [Header("Buttons")]
    public Button button1;
    public Text button1Text;
    public Button button2;
    public Text button2Text;

    private void Awake()
    {
        // The first instance becomes the shared controller; later instances destroy their own
        // GameObject.
        if (controller == null)
        {
            controller = this;
        }
        else if (controller != null)
        {
            Destroy(gameObject);
        }
    }

    public void ShowModal(ModalData data)
    {
        title.text = data.title;

        if (data.prompt != null)
        {
            prompt.gameObject.SetActive(true);
            prompt.text = data.prompt;
        }
        else
        {
            prompt.gameObject.SetActive(false);
        }

        // Removes the previous modal's runtime listeners so its action does not run again;
        // listeners set in the inspector are kept.
        button1.onClick.RemoveAllListeners();
        // buttonData1 is required; a null value throws here.
        button1.onClick.AddListener(data.buttonData1.function);
        button1Text.text = data.buttonData1.title;

        // Without buttonData2 the second button is hidden and its old listeners stay attached but
        // unreachable.
        if (data.buttonData2 != null)
        {
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(data.buttonData2.function);
            button2Text.text = data.buttonData2.title;

            button2.gameObject.SetActive(true);
        }
        else
        {
            button2.gameObject.SetActive(false);
        }

        ModalWindow.SetActive(true);
    }

    public void ClosePanel()
    {
        ModalWindow.SetActive(false);
    }
}
