/*
 * Shows one log line whose main text and optional sub text count each distinct string, so repeats
 * collapse into one entry with an "xN" suffix, then resizes its own rect to fit.
 * InitializeTextLine sets the scrollbar, timestamp layout and stacking mode, so it should run
 * before text is added. UpdateMainText and AddSubText each rebuild the label from currentMainText
 * and currentSubText, so either part can change without dropping the other. Both then start
 * UpdateRectSize, and ResetLine clears the counts and stored text.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextLineController : MonoBehaviour
{
	public ContentSizeFitter textContentSizeFitter;
	public TextMeshProUGUI timeStampText;
	public TextMeshProUGUI lineText;
	public Image image;
	[HideInInspector]
	public RectTransform rectTransform;

	private RectTransform lineTextTransform;
	private Scrollbar scrollbar;
	private bool allowMainTextStacking;
	private string currentMainText;
	private string currentSubText;
	/// <summary>
	/// Each maps a distinct text to how many times it was added since the last ResetLine.
	/// </summary>
	private IDictionary<string, int> mainLineTextDictionary;
	private IDictionary<string, int> subLineTextDictionary;

	/// <summary>
	/// X offset of the line text when the timestamp is visible; textXPos is used otherwise.
	/// </summary>
	private const float timeStampedTextXPos = 105f;
	private const float textXPos = 5f;

	private void Awake()
	{
		this.mainLineTextDictionary = new Dictionary<string, int>();
		this.subLineTextDictionary = new Dictionary<string, int>();

		this.lineTextTransform = this.lineText.GetComponent<RectTransform>();
		this.rectTransform = base.GetComponent<RectTransform>();
		this.timeStampText.gameObject.SetActive(false);
		// The line stays hidden until UpdateMainText receives a non-empty text.
		base.gameObject.SetActive(false);
	}

	public void InitializeTextLine(Scrollbar _scrollbar, bool useTimeStamp, bool _allowMainTextStacking, bool useAltAlpha, bool useAltColor)
	{
		this.scrollbar = _scrollbar;
		if (useTimeStamp)
		{
			this.timeStampText.gameObject.SetActive(true);
			this.lineTextTransform.anchoredPosition = new Vector2(TextLineController.timeStampedTextXPos, 0f);
		}
		else
		{
			this.lineTextTransform.anchoredPosition = new Vector2(TextLineController.textXPos, 0f);
		}
		this.allowMainTextStacking = _allowMainTextStacking;

		// Alpha is applied before color, and UseAltColor keeps the current alpha, so both flags
		// give (0.1, 0.1, 0.1, 0.7).
		if(useAltAlpha) UseAltAlpha();
		if(useAltColor) UseAltColor();
	}

	public void ResetLine()
	{
		this.mainLineTextDictionary.Clear();
		this.subLineTextDictionary.Clear();
		this.currentMainText = "";
		this.currentSubText = "";
	}

	public void UseAltAlpha()
	{
		Color imageColor = image.color;
		imageColor.a = 0.7f;
		image.color = imageColor;
	}

	public void UseAltColor()
	{
		image.color = new Color(0.1f, 0.1f, 0.1f, image.color.a);
	}

	public void UseDefaultColor()
	{
		image.color = new Color(0f, 0f, 0f, image.color.a);
	}

	public void UpdateMainText(string newMainText, string timeStamp = null)
	{
		// An empty string hides the line and leaves the stored text and counts as they were.
		if(newMainText == "")
		{
			base.gameObject.SetActive(false);
			return;
		}

		base.gameObject.SetActive(true);
		if (timeStamp != null)
		{
			this.timeStampText.SetText(timeStamp);
		}

		string mainText = newMainText;

		// With stacking, the label lists every distinct main text since the last reset, one per
		// line in the dictionary's enumeration order; for example "Hit" twice and "Miss" once give
		// "Hit\tx2" and "Miss". Without stacking only the newest text shows.
		if (this.allowMainTextStacking)
		{
            if (this.mainLineTextDictionary.ContainsKey(newMainText))
            {
                this.mainLineTextDictionary[newMainText] += 1;
            }
            else
            {
                this.mainLineTextDictionary.Add(newMainText, 1);
            }
			
			bool firstText = true;
			foreach(KeyValuePair<string, int> line in this.mainLineTextDictionary)
			{
				if(firstText)
				{
					mainText = line.Key;
					firstText = false;
				}
				else
				{
					mainText += ("\n" + line.Key);
				}

				if(line.Value > 1)
				{
					mainText += ("\tx" + line.Value);
				}
			}
		}

		// The sub text is appended again so a main text update keeps earlier sub lines.
		this.lineText.SetText(mainText + this.currentSubText);
		this.currentMainText = mainText;

		StartCoroutine(this.UpdateRectSize());
	}

	public void AddSubText(string newSubText)
	{
        if (this.subLineTextDictionary.ContainsKey(newSubText))
        {
            this.subLineTextDictionary[newSubText] += 1;
        }
        else
        {
            this.subLineTextDictionary.Add(newSubText, 1);
        }

		// Each sub entry starts on a new line and is padded to 15 characters so the "\tx" counts
		// line up; a count of 1 gets no suffix.
		string buildString = "";
		foreach(KeyValuePair<string, int> line in this.subLineTextDictionary)
		{
			buildString += ("\n" + line.Key.PadRight(15, ' '));
			if(line.Value > 1)
			{
				buildString += ("\tx" + line.Value);
			}
		}
		
		this.currentSubText = buildString;
		this.lineText.SetText(this.currentMainText + buildString);
		
		StartCoroutine(this.UpdateRectSize());
	}

	/// <summary>
	/// The fitter is on only while the layout rebuilds; afterwards the row height becomes the text
	/// height plus 10, with a sizeDelta.x of 0.
	/// </summary>
	private IEnumerator UpdateRectSize()
	{
		// Temporarily turn on the content size fitter to update the size of the rect this object is on
		this.textContentSizeFitter.enabled = true;
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.lineTextTransform);
		yield return new WaitForEndOfFrame(); // Need to wait 1 frame for the layout rebuild to happen
		this.textContentSizeFitter.enabled = false;

		this.rectTransform.sizeDelta = new Vector2(0f, this.lineTextTransform.sizeDelta.y + 10f);
		// The x position is set again from the timestamp's active state, matching
		// InitializeTextLine.
		this.lineTextTransform.anchoredPosition = new Vector2(this.timeStampText.IsActive() ? TextLineController.timeStampedTextXPos : TextLineController.textXPos, 0f);
		// The scrollbar is optional; when set, its value is reset to 0 after each resize.
		if (this.scrollbar)
		{
			this.scrollbar.value = 0.0f;
		}
	}
}
