/*
 * Maps default keys to user-chosen keys and captures new bindings. SetKeyBinderState(true,
 * element) records the element and shows a prompt; Update then scans every KeyCode each frame, and
 * the first one pressed is stored against the element's default key through AddKey before the
 * prompt closes. GetKey and GetKeyDown translate a default key through the map, falling back to
 * the key itself when unbound. The map is static and created only when null, so bindings outlive
 * any one KeyBinder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeyBinder : MonoBehaviour
{
	public static KeyBinder manager;
	public static bool waitingForKey = false;
	public static KeyBindElement nextKeybind = null;
	public GameObject keyBindPrompt;

	/// <summary>
	/// Default key to bound key; a key missing here reads as itself.
	/// </summary>
	public static IDictionary<KeyCode, KeyCode> Keybinds;

	public static readonly KeyCode[] numericKeyCodes =
			{
								KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
								KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8,
								KeyCode.Alpha9, KeyCode.Alpha0, KeyCode.Minus, KeyCode.Equals
			};

	public static readonly KeyCode[] keypadNumericKeyCodes =
	{
								KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4,
								KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8,
								KeyCode.Keypad9, KeyCode.Keypad0, KeyCode.KeypadMinus, KeyCode.KeypadEquals
			};
	private void Awake()
	{
		if (manager == null)
		{
			manager = this;
		}
		else if (manager != null)
			Destroy(gameObject);
		if (Keybinds == null)
		{
			Keybinds = new Dictionary<KeyCode, KeyCode>();
		}
	}

	public static void UpdateKeyBindTexts()
	{
		KeyBindElement[] keybinds = HUDManager.manager.Keybinds.GetComponentsInChildren<KeyBindElement>();
		foreach (KeyBindElement keybind in keybinds)
		{
			keybind.UpdateKeyBindText();
		}
	}

	public static bool GetKeyDown(KeyCode key)
	{
		// Before any KeyBinder has woken, no key reads as pressed.
		if (Keybinds == null)
			return false;
		if (!Keybinds.TryGetValue(key, out KeyCode userKey))
		{
			userKey = key;
		}
		return Input.GetKeyDown(userKey);
	}

	public static bool GetKey(KeyCode key)
	{
		if (Keybinds == null)
			return false;
		if (!Keybinds.TryGetValue(key, out KeyCode userKey))
		{
			userKey = key;
		}
		return Input.GetKey(userKey);
	}

	public static void AddKey(KeyCode key, KeyCode userKey)
	{
		// Needs nextKeybind set, since it updates that element's button text and then clears it.
		if (Keybinds.ContainsKey(key))
		{
			Keybinds[key] = userKey;
			nextKeybind.keyButton.GetComponentInChildren<Text>().text = userKey.ToString();
		}
		else
		{
			Keybinds.Add(key, userKey);
			nextKeybind.keyButton.GetComponentInChildren<Text>().text = userKey.ToString();
		}
		nextKeybind = null;
	}
	public static void RemoveKey(KeyCode key)
	{
		Keybinds.Remove(key);
	}

	public void SetKeyBinderState(bool state, KeyBindElement keyElement)
	{
		waitingForKey = state;
		if (state)
		{
			nextKeybind = keyElement;
			keyBindPrompt.SetActive(true);
			keyBindPrompt.GetComponentInChildren<Text>().text = "Press a key to bind to \"" + keyElement.keyText.text + "\" (Mouse Click or press Escape to cancel)";
		}
		else
		{
			keyBindPrompt.SetActive(false);
			nextKeybind = null;
		}
	}
	private void Update()
	{
		if (waitingForKey)
		{
			// Left click and Escape cancel before the scan, so neither can become a binding.
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
			{
				SetKeyBinderState(false, null);
			}
			else
			{
				foreach (KeyCode n in System.Enum.GetValues(typeof(KeyCode))) //relies on old Input system, need to update to the new one as well if the project ever gets there
				{
					// Enum order decides which key wins when several go down in the same frame.
					if (Input.GetKeyDown(n))
					{
						AddKey(nextKeybind.defaultKey, n);
						SetKeyBinderState(false, null);
						break;
					}
				}
			}
		}
	}
}
