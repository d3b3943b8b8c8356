/*
 * Button for one rebindable action, keyed by its default key: clicking hands this element to
 * KeyBinder to wait for a key, and the text shows the bound key or else the default.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyBindElement : MonoBehaviour
{
	public KeyCode defaultKey;
	public Button keyButton;
	public Text keyText;

	void Awake()
	{
		keyButton.onClick.AddListener(KeyBindButtonClick);
		keyButton.GetComponentInChildren<Text>().text = defaultKey.ToString();
	}

	void Start()
	{
		// With no bindings yet the lookup is skipped, leaving the default key text set in Awake.
		if (KeyBinder.Keybinds.Count > 0)
		{
			UpdateKeyBindText();
		}
	}

	public void UpdateKeyBindText()
	{
		if (KeyBinder.Keybinds.TryGetValue(defaultKey, out KeyCode keyBoundTo))
		{
			keyButton.GetComponentInChildren<Text>().text = keyBoundTo.ToString();
		}
	}

	public void KeyBindButtonClick()
	{
		KeyBinder.manager.SetKeyBinderState(true, this);
	}
}
